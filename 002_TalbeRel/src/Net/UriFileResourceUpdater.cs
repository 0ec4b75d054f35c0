/*
 * Downloads a URI into a local file and replaces that file only when the server delivers a body.
 * DoUpdate resets the per-run state, calls Download, and removes any leftover temp file whatever
 * the outcome. Download sends the target's modification time as If-Modified-Since unless forced,
 * and copies the body with StreamCopier into a temp file. CommitReplace then stamps that file and
 * renames it over the target. A 304 response ends the run as NotChange, Cancel stops the copy at
 * its next progress event, and ProgressChanged reports Connected, Downloading and Finished
 * together with byte counts.
 */
using TalbeRel.IO;
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;

namespace TalbeRel.Net {
    /// <summary>
    /// ファイルリソースアップデート情報
    /// </summary>
    public class UriFileResourceUpdateEventArgs : StreamCopyEventArgs {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="stat">ステータス</param>
        /// <param name="con">接続</param>
        /// <param name="thisTimeCopy">今回の読み込んだバイト数</param>
        /// <param name="totalCopy">読み込んだバイト数の積算</param>
        public
        UriFileResourceUpdateEventArgs(UriFileResourceUpdateStatus stat, UriConnection con, long thisTimeCopy, long totalCopy)
          : base(thisTimeCopy, totalCopy) {
            mStat = stat;
            mConnection = con;
        }

        /// <summary>
        /// ステータス
        /// </summary>
        private UriFileResourceUpdateStatus mStat;
        /// <summary>
        /// ステータス
        /// </summary>
        public UriFileResourceUpdateStatus Status { get { return mStat; } }
        /// <summary>
        /// 接続
        /// </summary>
        private UriConnection mConnection;
        /// <summary>
        /// 接続
        /// </summary>
        public UriConnection Connection { get { return mConnection; } }
    }

    public class UriFileResourceUpdater {
        #region イベント
        /// <summary>
        /// 進捗状態通知イベント
        /// </summary>
        public event EventHandler<UriFileResourceUpdateEventArgs> ProgressChanged;
        #endregion

        #region 設定
        private FilePath mTargetFile;
        private UriConnection uriCon;
        #endregion

        #region 取得
        private UriFileResourceUpdateResultStatus mResultStatus;
        /// <summary>
        /// 取得結果
        /// </summary>
        public UriFileResourceUpdateResultStatus ResultStatus { get { return mResultStatus; } }
        #endregion

        #region 操作
        /// <summary>
        /// リソースのアップデートを実行
        /// </summary>
        /// <param name="uriCon">UriConnectionオブジェクト</param>
        /// <param name="targetFile">ローカルのターゲットファイル名</param>
        /// <param name="bForceUpdate">強制アップデートフラグ</param>
        public void DoUpdate(UriConnection uriCon, string targetFile, bool bForceUpdate) {
            if (uriCon == null) throw new ArgumentNullException("uriCon");
            this.uriCon = uriCon;

            // An empty path is also reported as ArgumentNullException.
            if (string.IsNullOrEmpty(targetFile)) throw new ArgumentNullException("targetFile");
            mTargetFile = new FilePath(targetFile);

            // Reset on each call so a Cancel or the byte counts from an earlier run do not carry
            // into this one. The result stays NotChange unless CommitReplace sets Replace.
            mCancel = false;
            mThisTimeCopy = 0;
            mTotalCopy = 0;
            mResultStatus = UriFileResourceUpdateResultStatus.NotChange;

            // Any failure in Download, including a WebException other than 304, is rethrown as an
            // ApplicationException whose message names the URI and target path, with the cause
            // kept as the inner exception.
            try {

                // ダウンロード実行
                Download(bForceUpdate);

            } catch (Exception ex) {
                string u = "";
                // Each part is read in its own try, so building the message cannot throw and hide
                // the original error.
                try { u = uriCon.URI.ToString(); } catch { }
                string f = "";
                try { f = mTargetFile.AbsoluteFile; } catch { }
                string msg = (u + "から" + f + "へのファイルアップデート処理に失敗しました");
                // The finally below runs before this exception leaves, so the temp file is removed
                // and a cancel still sets UserCancel. The Finished event after it is raised only
                // when nothing escaped, which includes the 304 and cancel cases.
                throw new ApplicationException(msg, ex);
            } finally {

                // テンポラリファイルを消す
                ClearTemp();

                // キャンセルフラグを見てResultStatus訂正
                if (mCancel) mResultStatus = UriFileResourceUpdateResultStatus.UserCancel;

            }

            // 強制通知
            this.OnProgressChanged(CreateEventArgs(UriFileResourceUpdateStatus.Finished, null));
        }

        /// <summary>
        /// 中止状態に移行する
        /// </summary>
        public void Cancel() {
            // Only sets a flag. The copy stops at the copier's next progress event, and
            // CommitReplace then skips the replacement.
            mCancel = true;
        }

        /// <summary>
        /// Taken from the response's Last-Modified header when Download reaches the body; null if
        /// that header is missing or unparsable.
        /// </summary>
        private DateTime? mLastModified = null;
        /// <summary>
        /// 最新更新日時を得る
        /// </summary>
        /// <returns></returns>
        public DateTime? GetLastModified() {
            return mLastModified;
        }

        /// <summary>
        /// On success this holds the text from GetResponseHeaderAll; on an HTTP WebException it
        /// holds the status line plus headers built in Download.
        /// </summary>
        private string mResponseHeaderString = string.Empty;
        public string GetResponseHeaderString() {
            return mResponseHeaderString;
        }

        #endregion

        #region 処理
        private void Download(bool bForceUpdate) {
            UriConnection uriCon = this.uriCon;
            // A forced update adds no conditional header to the request.
            if (!bForceUpdate) {
                DateTime? lastDateTime = this.mTargetFile.LastModified;
                if (lastDateTime != null) {
                    uriCon.IfModifiedSince = (DateTime)lastDateTime;
                }
            }
            try {
                // GetInputStream performs the request, so for HTTP a 304 or any error status
                // surfaces here as WebException.
                using (Stream resStream = uriCon.GetInputStream()) {
                    OnProgressChanged(CreateEventArgs(UriFileResourceUpdateStatus.Connected, uriCon));

                    // Read before the copy and passed to CommitReplace, which stamps it on the new
                    // file.
                    DateTime? lastModified = uriCon.LastModified;
                    // Failures while reading the header text are ignored and do not stop the
                    // download.
                    try {
                        mResponseHeaderString = uriCon.GetResponseHeaderAll();
                        mLastModified = uriCon.LastModified;
                    } catch {
                    }

                    // The body is written to a temp file first, so a failed or cancelled copy
                    // never touches the target file.
                    mTemp = mTargetFile.MakeFamilyTempFilePath();
                    using (Stream outputStream = mTemp.CreateOutputStream()) {

                        StreamCopier copier = new StreamCopier();
                        // The handler forwards progress and is where Cancel takes effect. It is
                        // detached in finally so the copier keeps no reference to this updater.
                        copier.ProgressChanged += HandleStreamCopyEvent;
                        try {
                            copier.DoCopy(resStream, outputStream);
                        } finally {
                            // イベントハンドラを解除
                            copier.ProgressChanged -= HandleStreamCopyEvent;
                        }
                        // The using block closes outputStream before CommitReplace runs, so the
                        // temp file is complete and closed when it is renamed.
                        mTotalCopy = copier.CopyBytes;
                    }

                    CommitReplace(lastModified);

                }
            } catch (WebException wex) {
                // Only an HTTP 304 counts as success, but the headers of any HTTP error response
                // are still recorded for GetResponseHeaderString.
                bool bOK = false;
                WebResponse wres = wex.Response;
                if (wres != null) {
                    HttpWebResponse hres = wres as HttpWebResponse;
                    if (hres != null) {
                        try {
                            StringBuilder sbuf = new StringBuilder();
                            sbuf.AppendFormat("HTTP/{0} {1} {2}\r\n",
                              hres.ProtocolVersion,
                              (int)hres.StatusCode,
                              hres.StatusDescription);
                            sbuf.Append(hres.Headers.ToString());
                            mResponseHeaderString = sbuf.ToString();
                        } catch {
                        }

                        // A 304 leaves mResultStatus at NotChange and the target file untouched.
                        if (hres.StatusCode == HttpStatusCode.NotModified) {
                            bOK = true;
                        }
                    }
                    // The error response is closed in both cases, before a rethrow as well.
                    wres.Close();
                }

                if (!bOK) throw;
            }
        }

        /// <summary>
        /// 引数に渡された値をセットした新しいインスタンスを作って返す
        /// </summary>
        /// <param name="stat">ステータス</param>
        /// <param name="con">取得用コネクション</param>
        /// <returns>UriFileResourceUpdateEventArgs()</returns>
        private UriFileResourceUpdateEventArgs CreateEventArgs(UriFileResourceUpdateStatus stat, UriConnection con) {
            // Every event carries the latest byte counts, so Connected reports 0 and 0, and
            // Finished reports the last totals.
            return new UriFileResourceUpdateEventArgs(stat, con, mThisTimeCopy, mTotalCopy);
        }
        protected virtual void OnProgressChanged(UriFileResourceUpdateEventArgs e) {
            var handler = this.ProgressChanged;
            if (handler != null) {
                handler(this, e);
            }
        }

        /// <summary>
        /// StreamCopyProgressChangedイベントを処理する
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">StreamCopyEventArgs()</param>
        private void HandleStreamCopyEvent(object sender, StreamCopyEventArgs e) {
            // Once cancelled, no further Downloading events are raised and the counts keep their
            // last values.
            if (mCancel) {
                StreamCopier copier = sender as StreamCopier;
                if (copier != null) {
                    copier.Cancel();
                }
                return;
            }
            mThisTimeCopy = e.ThisTimeCopyBytes;
            mTotalCopy = e.TotalCopyBytes;
            OnProgressChanged(CreateEventArgs(UriFileResourceUpdateStatus.Downloading, null));
        }
        #endregion

        #region 処理その他
        private long mThisTimeCopy = 0;
        private long mTotalCopy = 0;

        private bool mCancel = false;
        private FilePath mTemp = null;

        /// <summary>
        /// Does nothing when cancelled or when no temp file exists, so the result stays NotChange,
        /// or becomes UserCancel in DoUpdate.
        /// </summary>
        private void CommitReplace(DateTime? dtLastModified) {

            if (!mCancel && mTemp.IsFile) { // キャンセルではない、かつテンポラリファイルが存在している

                if (dtLastModified != null) {
                    // ラストモディファイドを更新する
                    this.mTemp.LastModified = dtLastModified;
                }

                // 置き換え動作
                if (this.mTargetFile.IsFile) {
                    // Deleted first so that RenameTo can move the temp file under the target's
                    // name.
                    mTargetFile.DeleteFile();
                }

                // 本ファイルにリネーム
                this.mTemp.RenameTo(this.mTargetFile);

                // Replace is reported only when the target exists after the rename.
                if (mTargetFile.IsFile) {
                    // 置き換えに成功していたら置き換えフラグを立てる
                    this.mResultStatus = UriFileResourceUpdateResultStatus.Replace;
                }
            }
        }

        /// <summary>
        /// テンポラリファイルを消す
        /// </summary>
        private void ClearTemp() {
            // After a successful rename the temp path normally holds no file, so this removes
            // leftovers of failed or cancelled runs. Errors are swallowed because this runs inside
            // DoUpdate's finally.
            try {
                if (mTemp != null && mTemp.IsFile) {
                    mTemp.DeleteFile();
                }
            } catch { }
        }

        #endregion

    }

}
