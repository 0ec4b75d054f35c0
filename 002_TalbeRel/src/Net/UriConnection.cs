/*
 * Opens a URI and exposes its response headers and body through one abstract connection type.
 * CreateUriConnection returns an HttpUriConnection for http and https and a WebUriConnection for
 * every other scheme. The connection is lazy. Connect sends the request once, stores the response
 * through SetWebResponse and sets mConnected. The header getters, GetResponseHeaderAll and
 * GetInputStream each call Connect first, so whichever runs first performs the network request.
 * IfModifiedSince has to be set before that first call to be sent, and Dispose closes the stored
 * response.
 */
using TalbeRel.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;

namespace TalbeRel.Net {
    /// <summary>
    /// プロトコルコネクション
    /// </summary>
    public abstract class UriConnection : IDisposable {

        #region Static
        /// <summary>
        /// 自動プロキシ使用フラグ
        /// </summary>
        public static bool AutoProxy {
            // Returns true in every case, so HttpUriConnection.Connect leaves the request's
            // default proxy in place.
            get { return true; }
        }
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="uri">URI</param>
        protected UriConnection(Uri uri) {
            mUri = uri;
            // A null uri throws here, so every constructed connection has a non-null URI.
            if (mUri == null) throw new ArgumentNullException("uri");
        }

        /// <summary>
        /// 接続中フラグ
        /// </summary>
        protected bool mConnected = false;
        /// <summary>
        /// URI
        /// </summary>
        protected Uri mUri = null;
        /// <summary>
        /// If-Modified-Since 最新更新日時
        /// </summary>
        protected DateTime? mIfModifiedSince = null;

        #region IDisposable メンバ
        /// <summary>
        /// 破棄処理
        /// </summary>
        protected bool disposed = false;

        /// <summary>
        /// finalizer
        /// </summary>
        ~UriConnection() {
            // Runs only when Dispose was not called, because Dispose suppresses finalization;
            // overrides receive disposing as false on this path.
            Dispose(false);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing">Dispose Flag</param>
        protected virtual void Dispose(bool disposing) {
            // The base holds no resources, and the flag only makes repeated calls harmless.
            // Overrides set the flag themselves before calling down, so this branch is then
            // skipped.
            if (!disposed) {
                disposed = true;
            }
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        public void Close() {
            Dispose();
        }
        #endregion

        #region 設定
        /// <summary>
        /// 接続
        /// </summary>
        public abstract void Connect();

        /// <summary>
        /// If-Modified-Sinceを設定する
        /// </summary>
        public DateTime IfModifiedSince {
            // When no value was assigned, each read returns the current time.
            // HttpUriConnection.Connect reads the field instead, so it sends no header in that
            // case.
            get { return mIfModifiedSince.GetValueOrDefault(DateTime.Now); }
            set { mIfModifiedSince = value; }
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// URI取得
        /// </summary>
        public Uri URI {
            get { return mUri; }
        }

        /// <summary>
        /// Content-Length ヘッダの解析値
        /// 解析できない場合は-1。
        /// </summary>
        public int ContentLength {
            // Example: a header of "1024" gives 1024, while a missing header or a value such as
            // "abc" gives -1.
            get { return GetHeaderFieldInt("content-length", -1); }
        }

        /// <summary>
        /// Content-Type ヘッダ( なければnull )
        /// </summary>
        public string ContentType {
            get { return GetHeaderField("content-type"); }
        }

        /// <summary>
        /// Content-Encoding ヘッダ( なければnull )
        /// </summary>
        public string ContentEncoding {
            get { return GetHeaderField("content-encoding"); }
        }

        /// <summary>
        /// Expires ヘッダ
        /// </summary>
        public DateTime? Expiration {
            get { return GetHeaderFieldDate("expires", null); }
        }

        /// <summary>
        /// Date ヘッダ
        /// </summary>
        public DateTime? Date {
            get { return GetHeaderFieldDate("date", null); }
        }

        /// <summary>
        /// Last-Modified ヘッダ
        /// </summary>
        public DateTime? LastModified {
            get { return GetHeaderFieldDate("last-modified", null); }
        }
        #endregion

        #region 処理
        /// <summary>
        /// ヘッダを符合付き整数で読む
        /// </summary>
        /// <param name="name">ヘッダのフィールド名</param>
        /// <param name="defaultValue">解析できないとき返される値</param>
        /// <returns>int</returns>
        public int GetHeaderFieldInt(string name, int defaultValue) {
            string valueStr = GetHeaderField(name);
            try {
                // int.Parse throws on null as well as on bad text, so a missing header, a
                // non-numeric value or one beyond int range all fall through to defaultValue.
                return int.Parse(valueStr);
            } catch (Exception) {
                // No Side Effect.
            }
            return defaultValue;
        }

        /// <summary>
        /// ヘッダをDateTimeで読む
        /// </summary>
        /// <param name="name">ヘッダのフィールド名</param>
        /// <param name="defaultValue">解析できないとき返される値</param>
        /// <returns>DateTime</returns>
        public DateTime? GetHeaderFieldDate(string name, DateTime? defaultValue) {
            string valueStr = GetHeaderField(name);
            try {
                // DateTime.Parse follows the current culture. A missing header (null) or
                // unparsable text returns defaultValue, which the date properties pass as null.
                return DateTime.Parse(valueStr);
            } catch (Exception) {
                // No Side Effect.
            }
            return defaultValue;

        }

        /// <summary>
        /// 名前付きヘッダの値を取得する
        /// </summary>
        /// <param name="name">ヘッダのフィールド名</param>
        /// <returns>ヘッダフィールド</returns>
        public virtual string GetHeaderField(string name) {
            // The base has no response, so on a connection that does not override this every
            // header property yields its default.
            return null;
        }

        /// <summary>
        /// レスポンスヘッダ行すべてを取得する
        /// </summary>
        /// <returns>返りヘッダ</returns>
        public virtual string GetResponseHeaderAll() {
            return null;
        }

        /// <summary>
        /// 入力ストリームを取得する
        /// </summary>
        /// <returns>入力ストリーム</returns>
        public virtual Stream GetInputStream() {
            // WebUriConnection overrides this to return the response body.
            throw new NotSupportedException("protocol doesn't support input");
        }

        #endregion

        #region Static
        /// <summary>
        /// UriConnectionを生成する
        /// </summary>
        /// <param name="uriString">URI文字列</param>
        /// <returns>UriConnectionインスタンス</returns>
        public static UriConnection CreateUriConnection(string uriString) {
            // new Uri throws on a null or malformed string before any connection is created.
            return CreateUriConnection(new Uri(uriString));
        }

        /// <summary>
        /// UriConnectionを生成する
        /// </summary>
        /// <param name="uri">Uri</param>
        /// <returns>UriConnectionインスタンス</returns>
        public static UriConnection CreateUriConnection(Uri uri) {
            if (uri == null) throw new ArgumentNullException("uri");

            if (uri.Scheme == Uri.UriSchemeHttp
              || uri.Scheme == Uri.UriSchemeHttps) {

                // HTTPプロトコル
                return new HttpUriConnection(uri);
            } else {
                // その他のプロトコル
                return new WebUriConnection(uri);
            }
        }
        #endregion
    }

    public class WebUriConnection : UriConnection {

        /// <summary>
        /// Null until Connect succeeds; it is set once through SetWebResponse and released in
        /// Dispose.
        /// </summary>
        private WebResponse mResponse = null;

        #region 設定
        /// <summary>
        /// 接続
        /// </summary>
        public override void Connect() {
            // mConnected is set only after a response is stored, so a failed attempt leaves it
            // false and the next call retries the request.
            if (mConnected) return;

            WebRequest req = WebRequest.Create(this.URI);
            // GetResponse blocks until the response arrives and throws on failure, which leaves
            // the connection unconnected.
            WebResponse res = req.GetResponse();
            this.SetWebResponse(res);

        }

        #endregion

        #region 処理
        /// <summary>
        /// 名前付きフィールドの値を取得する
        /// </summary>
        /// <param name="name">ヘッダのフィールド名</param>
        /// <returns>ヘッダフィールド</returns>
        public override string GetHeaderField(string name) {

            // Connect errors are swallowed here. With no response, indexing the null mResponse
            // throws and the catch returns null, so a failed connection reads as a missing header.
            try {
                this.Connect();
            } catch {
            }

            try {
                // WebHeaderCollection lookups ignore case, so the lower-case names used by the
                // base properties match.
                return mResponse.Headers[name];
            } catch {
                return null;
            }

        }

        /// <summary>
        /// レスポンスヘッダ行すべてを取得する
        /// </summary>
        /// <returns>返りヘッダ</returns>
        public override string GetResponseHeaderAll() {

            try {
                this.Connect();
            } catch {
            }

            try {
                return mResponse.Headers.ToString();
            } catch {
                return null;
            }

        }

        /// <summary>
        /// 入力ストリームを取得する
        /// </summary>
        /// <returns>入力ストリーム</returns>
        public override Stream GetInputStream() {
            // Unlike the header getters, this lets connection errors propagate to the caller.
            this.Connect();
            return mResponse.GetResponseStream();
        }
        #endregion

        #region 構築
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="uri">URI</param>
        internal WebUriConnection(Uri uri) : base(uri) {
        }

        #region IDisposable メンバ
        /// <summary>
        /// Dispose
        /// </summary>
        protected override void Dispose(bool disposing) {
            // The response is closed on both the Dispose path and the finalizer path. disposed is
            // set before the base call, so the base finds it already true and does nothing.
            if (!disposed) {

                // Free unmanaged objects.
                if (mResponse != null) {
                    mResponse.Close();
                    mResponse = null;
                }

                disposed = true;
            }
            base.Dispose(disposing);
        }

        #endregion

        #endregion

        #region WebRequestの設定

        /// <summary>
        /// レスポンスを設定する
        /// </summary>
        /// <param name="response">レスポンス</param>
        protected void SetWebResponse(WebResponse response) {
            if (response == null) throw new ArgumentNullException("response");

            // Connect returns early once mConnected is set, so a second call through Connect never
            // reaches this throw.
            if (mResponse != null) {
                throw new ApplicationException("既にResponseが設定されています");
            }

            mResponse = response;
            // Set after the response is stored; from now on Connect sends no further requests.
            mConnected = true;
        }

        /// <summary>
        /// 返りメッセージ
        /// </summary>
        protected WebResponse Response {
            get { return mResponse; }
        }
        #endregion

    }

    /// <summary>
    /// HTTP/HTTPS connection that adds If-Modified-Since to the request, a status line to the
    /// header text, and access to the status code.
    /// </summary>
    public class HttpUriConnection : WebUriConnection {

        #region 構築
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="uri">URI</param>
        internal HttpUriConnection(Uri uri) : base(uri) {
        }
        #endregion

        #region 設定
        /// <summary>
        /// 接続
        /// </summary>
        public override void Connect() {
            if (mConnected) return;

            HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(this.URI);
            // Reads the field, not the property, so the header is sent only when IfModifiedSince
            // was assigned before connecting.
            if (mIfModifiedSince.HasValue) {
                req.IfModifiedSince = this.mIfModifiedSince.Value;
            }
            if (!UriConnection.AutoProxy) {
                req.Proxy = null;
            }

            // For HTTP, GetResponse throws WebException on error statuses, including 304 Not
            // Modified. UriFileResourceUpdater inspects that status through WebException.Response.
            WebResponse res = req.GetResponse();
            this.SetWebResponse(res);

        }

        #endregion

        #region 処理

        /// <summary>
        /// レスポンスヘッダ行すべてを取得する
        /// </summary>
        /// <returns>返りヘッダ</returns>
        public override string GetResponseHeaderAll() {
            // The base call runs Connect, so Response is set below whenever connecting succeeded.
            string hds = base.GetResponseHeaderAll();

            try {
                HttpWebResponse response = (HttpWebResponse)this.Response;
                StringBuilder sbuf = new StringBuilder();
                // Example: protocol 1.1, status 200 and description OK give "HTTP/1.1 200 OK\r\n",
                // followed by the header text.
                sbuf.AppendFormat("HTTP/{0} {1} {2}\r\n",
                  response.ProtocolVersion,
                  (int)response.StatusCode,
                  response.StatusDescription);
                sbuf.Append(hds);
                return sbuf.ToString();
            } catch {
                // With no response, reading its members throws, and the plain header text is
                // returned, which may itself be null.
                return hds;
            }
        }

        /// <summary>
        /// HTTPレスポンスのステータスを得る
        /// </summary>
        /// <returns></returns>
        public HttpStatusCode GetStatus() {
            // Does not connect. Before a successful Connect, Response is null and reading
            // StatusCode throws, so ExpectationFailed is returned instead of a received status.
            try {
                HttpWebResponse response = (HttpWebResponse)this.Response;
                return response.StatusCode;
            } catch {
                return HttpStatusCode.ExpectationFailed;
            }
        }
        #endregion

    }
}
