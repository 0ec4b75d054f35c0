/*
 * Shows a PleaseWaitDialog on its own STA background thread so the wait window keeps running while
 * the creating thread is busy. The constructor records the application's main window and starts
 * the thread. That thread builds the dialog with this object as DataContext and runs a dispatcher
 * loop. Title, Message, Status and IsAttention raise change notifications for the dialog's
 * bindings. Dispose() shuts that dispatcher down, falling back to aborting the thread, and then
 * reactivates the recorded main window.
 */
using System;
using System.Threading;
using System.Windows;

namespace JalsaLia.UI.Core.Util
{
    using PleaseWait;

    /// <summary>
    ///  処理中の待ち時間
    /// ※別スレで新規ウィンドウを作るので
    /// ご利用の際は、using を使用してください
    /// </summary>
    public class PleaseWaitProgress : VMBase, IDisposable
    {
        /// <summary>
        /// Captured at construction so Dispose can give focus back to it; stays null when there is
        /// no current Application.
        /// </summary>
        Window activeWindow;

        #region Construct Destruct

        /// <summary>
        /// 処理中の待ち時間
        /// </summary>
        public PleaseWaitProgress()
        {
            #region margin activeWindow
            if (Application.Current != null)
                activeWindow = Application.Current.MainWindow;
            #endregion

            this.Message = "しばらくお待ちください";

            #region thread control
            newWindowThread = new Thread(ThreadStartingPoint);
            newWindowThread.SetApartmentState(ApartmentState.STA);
            newWindowThread.IsBackground = true;
            // WPF windows need an STA thread; IsBackground means this thread does not keep the
            // process alive.
            newWindowThread.Start();
            #endregion
        }

        public PleaseWaitProgress(string title)
            : this()
        {
            this.Title = title;
        }

        /// <summary>
        /// The wait thread has already been started by this() when these four values are assigned.
        /// </summary>
        public PleaseWaitProgress(string title, string message, string status, bool attention)
            : this()
        {
            this.Title = title;
            this.Message = message;
            this.Status = status;
            this.IsAttention = attention;
        }

        /// <summary>
        /// Dispose(false) only marks the object disposed; the thread and window are released only
        /// through Dispose().
        /// </summary>
        ~PleaseWaitProgress()
        {
            Dispose(false);
        }

        #endregion


        #region Atributes

        string _title;
        string _message;
        string _status;
        bool _isAttention;

        /// <summary>
        /// Invoked by the dialog when its window closes, on the dialog's own thread.
        /// </summary>
        public EventHandler CancelEventHandler { get; set; }
        public string Title
        {
            get { return _title; }
            set
            {
                if (value != _title)
                {
                    _title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                if (value != _message)
                {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        public string Status
        {
            get { return _status; }
            set
            {
                if (value != _status)
                {
                    _status = value;
                    OnPropertyChanged("Status");
                }
            }
        }

        public bool IsAttention
        {
            get { return _isAttention; }
            set
            {
                if (value != _isAttention)
                {
                    _isAttention = value;
                    OnPropertyChanged("IsAttention");
                }
            }
        }

        #endregion

       


        #region method
        Thread newWindowThread;
        PleaseWaitDialog pwdlg;

        // The point at which the thread will start.
        void ThreadStartingPoint()
        {
            try
            {
                // The dialog is created on this thread, so its Dispatcher is this thread's, and
                // Dispatcher.Run blocks here until that dispatcher shuts down; exceptions end the
                // thread without a trace.
                pwdlg = new PleaseWaitDialog();
                pwdlg.DataContext = this;
                pwdlg.Show();

                // Start the Dispatcher Processing.
                System.Windows.Threading.Dispatcher.Run();
            }
            catch
            {
            }
        }
        #endregion

        #region IDisposable
        bool disposed = false;

        void Dispose(bool disposing)
        {
            if (!this.disposed)
            {

                if (disposing)
                {
                    if (newWindowThread != null)
                    {
                        try
                        {
                            try
                            {
                                // pwdlg can still be null if Dispose runs before the thread has
                                // created the dialog; the resulting exception leads to the Abort
                                // branch.
                                pwdlg.Dispatcher.InvokeShutdown();
                            }
                            catch
                            {
                                try
                                {
                                    newWindowThread.Abort();
                                }
                                catch
                                {
                                    //--ハンドルできない例外を殺してしまう
                                }
                            }
                        }
                        finally
                        {
                            newWindowThread = null;
                        }

                        try
                        {
                            // Gives focus back to the main window, which the separate wait window
                            // may have taken.
                            if (activeWindow != null)
                                activeWindow.Activate();
                        }
                        catch
                        {
                            //--なんらかの例外発生で叩き落としてしまう場合もあるが
                            //--可能な限り、本処理を完了させたいができんかもしれない
                            //--なので、try-catchを必ずいれておく
                        }
                    }
                }
                // Indicate that the instance has been disposed.
                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // After Dispose(true) the finalizer would add nothing, so it is suppressed.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
