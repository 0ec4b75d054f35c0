/*
 * Copies one stream into another in fixed-size chunks, raising ProgressChanged after each chunk is
 * written and stopping early after Cancel is called. DoCopy reads until Read returns zero and then
 * flushes the destination. The running byte count belongs to the instance and keeps growing from
 * one call to the next. Neither stream is closed here, so the caller still owns both.
 */
using System;
using System.IO;

namespace TalbeRel.IO
{
    /// <summary>
    /// StreamCopyイベント引数
    /// </summary>
    public class StreamCopyEventArgs : EventArgs
    {
        /// <summary>
        /// Bytes written by the single chunk that raised the event.
        /// </summary>
        private long mThisTime;

        /// <summary>
        /// The copier's running total at the moment the event was raised.
        /// </summary>
        private long mTotal;

        /// <summary>
        /// イベント引数の新規インスタンスを作成する
        /// </summary>
        /// <param name="thisTime">今回コピーしたバイト数</param>
        /// <param name="total">今回までコピーしたバイト数カウンタ</param>
        public StreamCopyEventArgs(long thisTime, long total)
        {
            mThisTime = thisTime;
            mTotal = total;
        }

        /// <summary>
        /// 今回コピーしたバイト数
        /// </summary>
        public long ThisTimeCopyBytes
        {
            get
            {
                return mThisTime;
            }
        }

        /// <summary>
        /// 今回までコピーしたバイト数
        /// </summary>
        public long TotalCopyBytes
        {
            get
            {
                return mTotal;
            }
        }
    }

    /// <summary>
    /// ストリーム間のコピー操作を行うクラス
    /// </summary>
    public class StreamCopier
    {
        /// <summary>
        /// Read at the start of DoCopy, where a value below 1 is raised to 1; a change made during
        /// a copy takes effect only on the next call.
        /// </summary>
        private int mBufSiz = 4096;

        /// <summary>
        /// Reset to false at the start of each DoCopy, so calling Cancel before a copy begins has
        /// no effect; during a copy it is checked before each read.
        /// </summary>
        private bool mCancel = false;

        /// <summary>
        /// Never reset, so if one instance copies 100 bytes and then 50, CopyBytes reads 150.
        /// </summary>
        private long mTotalBytes;

        /// <summary>
        /// ストリームを操作の時に使用するバッファのサイズを設定/取得する。
        /// </summary>
        public int CopyBufferSize
        {
            get { return mBufSiz; }
            set { mBufSiz = value; }
        }

        /// <summary>
        /// DoCopyメソッドが取り消し要求されているかを取得する。
        /// </summary>
        public bool IsCancel
        {
            get { return mCancel; }
        }

        /// <summary>
        /// ストリームのコピー中にキャンセルを要求する。
        /// </summary>
        public void Cancel()
        {
            mCancel = true;
        }

        /// <summary>
        /// DoCopy中に定期的に発生するイベント
        /// </summary>
        public event EventHandler<StreamCopyEventArgs> ProgressChanged;

        /// <summary>
        /// 当インスタンスによりコピーしたバイト数を取得する。
        /// </summary>
        public long CopyBytes
        {
            get { return mTotalBytes; }
        }

        /// <summary>
        /// ストリーム間のコピー処理を行う
        /// </summary>
        /// <param name="source">コピー元ストリーム</param>
        /// <param name="destination">コピー先ストリーム</param>
        public void DoCopy(Stream source, Stream destination)
        {
            mCancel = false;
            if (source == null) throw new ArgumentNullException("source");
            if (destination == null) throw new ArgumentNullException("destination");
            if (mBufSiz < 1) mBufSiz = 1;

            byte[] buf = new byte[mBufSiz];
            if (buf == null) throw new OutOfMemoryException("バッファが確保できませんでした");

            bool isContinue = true;
            while (isContinue)
            {
                if (mCancel)
                {
                    // The flush is skipped while this instance has written nothing yet.
                    if (mTotalBytes > 0)
                    {
                        // 利用者により、キャンセル要求がされた時
                        destination.Flush();
                    }
                    isContinue = false;
                }
                else
                {
                    // Read may return fewer bytes than asked for before the end; only a return of
                    // zero ends the loop.
                    int len = source.Read(buf, 0, buf.Length);
                    if (len > 0)
                    {
                        destination.Write(buf, 0, len);
                        mTotalBytes += len;

                        // Raised synchronously, so a handler that calls Cancel stops the copy
                        // before the next read.
                        OnProgressChanged(new StreamCopyEventArgs(len, mTotalBytes));
                    }
                    else
                    {
                        // EOFの時
                        destination.Flush();
                        isContinue = false;
                    }
                }
            }
        }

        /// <summary>
        /// コピー中に定期的に発生するイベントコール。
        /// </summary>
        /// <param name="e">イベント引数</param>
        protected virtual void OnProgressChanged(StreamCopyEventArgs e)
        {
            // Copying the delegate to a local means a handler unsubscribing between the null check
            // and the call cannot cause a null invocation.
            EventHandler<StreamCopyEventArgs> handler = ProgressChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
