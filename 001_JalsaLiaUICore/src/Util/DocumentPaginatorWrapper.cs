/*
 * Wraps another paginator so that each of its pages is printed on a larger sheet, offset by the
 * margins. The PageSize setter makes the wrapped paginator lay out into the sheet size minus the
 * margins. GetPage then places each returned visual inside a shifted container and reports it at
 * full sheet size. Page count, validity and source pass straight through.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace JalsaLia.UI.Core.Util
{
    /// <summary>
    /// 元のDocumentPaginatorのページを、指定した用紙サイズの余白の内側に配置して返すDocumentPaginator。
    /// </summary>
    public class DocumentPaginatorWrapper : DocumentPaginator
    {
        /// <summary>
        /// Wrapped paginator; its PageSize is overwritten with the inner area whenever this
        /// PageSize is set.
        /// </summary>
        private DocumentPaginator _paginator;
        private Size _pageSize;
        private Thickness _margin;

        /// <summary>
        /// margin.Widthは左右、margin.Heightは上下それぞれの余白です。
        /// </summary>
        public DocumentPaginatorWrapper(DocumentPaginator paginator, Size pageSize, Size margin)
            : this(paginator, pageSize, new Thickness(margin.Width, margin.Height, margin.Width, margin.Height))
        {
        }

        public DocumentPaginatorWrapper(DocumentPaginator paginator, Size pageSize, Thickness margin)
        {
            _paginator = paginator;
            // _margin must be assigned before PageSize, because the setter subtracts it to size
            // the wrapped paginator.
            _margin = margin;
            PageSize = pageSize;
        }

        public override DocumentPage GetPage(int pageNumber)
        {
            DocumentPage page = _paginator.GetPage(pageNumber);

            // 元のページを余白分ずらして用紙サイズのページに載せる
            ContainerVisual content = new ContainerVisual();
            content.Children.Add(page.Visual);
            // The page moves by the left and top margins only; the right and bottom margins stay
            // empty because the sheet is larger than the content area.
            content.Transform = new TranslateTransform(_margin.Left, _margin.Top);

            ContainerVisual newPage = new ContainerVisual();
            newPage.Children.Add(content);

            return new DocumentPage(newPage, _pageSize, Move(page.BleedBox), Move(page.ContentBox));
        }

        private Rect Move(Rect rect)
        {
            // Rect.Empty has a negative infinite width, which the Rect constructor rejects, so it
            // is returned unchanged.
            if (rect.IsEmpty)
            {
                return rect;
            }
            return new Rect(rect.Left + _margin.Left, rect.Top + _margin.Top, rect.Width, rect.Height);
        }

        public override bool IsPageCountValid
        {
            get { return _paginator.IsPageCountValid; }
        }

        public override int PageCount
        {
            get { return _paginator.PageCount; }
        }

        /// <summary>
        /// 用紙サイズ。元のDocumentPaginatorには余白を除いた大きさを設定します。
        /// </summary>
        public override Size PageSize
        {
            get { return _pageSize; }
            set
            {
                _pageSize = value;
                // Example: an 816 by 1056 sheet with 48 on every side gives 720 by 960. Margins
                // wider than the sheet clamp to zero instead of giving a negative size.
                _paginator.PageSize = new Size(
                    System.Math.Max(0, value.Width - _margin.Left - _margin.Right),
                    System.Math.Max(0, value.Height - _margin.Top - _margin.Bottom));
            }
        }

        public override IDocumentPaginatorSource Source
        {
            get { return _paginator.Source; }
        }
    }

    /// <summary>
    /// PrintDocumentForWin7が使う、余白をThicknessで指定するDocumentPaginatorWrapper。
    /// </summary>
    public class PD_DocumentPaginatorWrapper : DocumentPaginatorWrapper
    {
        public PD_DocumentPaginatorWrapper(DocumentPaginator paginator, Size pageSize, Thickness margin)
            : base(paginator, pageSize, margin)
        {
        }
    }
}
