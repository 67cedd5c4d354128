/*
 * Hosts one chat-client process inside the control through AppContainer and reports its life cycle
 * through public delegate fields. The process is embedded either by starting it from a path or by
 * taking an already running Process. A 100 ms thread-pool timer then walks the top-level windows
 * until a visible main-window-class window of that process appears. At that point it hands the
 * window to appContainer.updateTopWindow, marks login and raises LoginSuccessHandle on the UI
 * thread. Process exit stops the timer and raises ProcessExitedHandle. After login, haveNewMessage
 * samples one pixel of a DPI-scaled capture of the embedded window.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Controls;
using WechatTool.Util;

namespace WechatTool
{
    /// <summary>
    /// Interaction logic for WFContainer.xaml
    /// </summary>
    public partial class WFContainer : UserControl
    {
        public delegate void ProcessExited(WFContainer container);
        public ProcessExited ProcessExitedHandle;

        public delegate void LoginSuccess(WFContainer container);
        public LoginSuccess LoginSuccessHandle;

        public delegate void WechatEvent(WFContainer container, int code);
        /// <summary>
        /// The only code raised in this class is 1, sent once the started process has finished
        /// loading.
        /// </summary>
        public WechatEvent WechatEventHandle;

        private AppContainer.ContainerLoadComplete __loadCompleteEvent;
        /// <summary>
        /// GetSet
        /// </summary>
        public AppContainer.ContainerLoadComplete LoadCompleteEvent
        {
            get { return __loadCompleteEvent; }
            // The setter forwards the delegate to the inner AppContainer, so assigning this
            // property is what hooks the load-complete callback.
            set { __loadCompleteEvent = value; appContainer.LoadCompleteEvent = __loadCompleteEvent; }
        }

        /// <summary>
        /// Polling timer; created when loading completes and disposed once the main window is found
        /// or the process exits.
        /// </summary>
        private Timer scannerTimer;
        /// <summary>
        /// Makes Tick enumerate windows unconditionally only on the first tick that sees a nonzero
        /// handle.
        /// </summary>
        private bool runOnce = false;
        /// <summary>
        /// Set on the UI thread once the main window is found; haveNewMessage returns false until
        /// then.
        /// </summary>
        private bool loginSuccess = false;
        private Process __process;

        private delegate void AsynUpdateUI();  //定义一个委托,用于异步更新ui界面


        public WFContainer()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Wraps an already running process; the embed itself is deferred to ContainerLoadComplete,
        /// which AppContainer calls through LoadCompleteEvent.
        /// </summary>
        public WFContainer(Process process)
        {
            InitializeComponent();
            __process = process;
            LoadCompleteEvent = ContainerLoadComplete;
        }

        public int ProcessId
        {
            get { return appContainer._process.Id; }
        }

        /// <summary>
        /// 启动微信
        /// </summary>
        /// <param name="path">微信路径</param>
        public void EmbedProcess(string path)
        {
            try
            {
                // Both handlers are attached before StartAndEmbedProcess, so a load or exit raised
                // during the start reaches them.
                appContainer.ProcessLoadCompleteEvent = WechatLoadComplete;
                appContainer.ProcessExitedHandle = ConProcessExited;
                appContainer.StartAndEmbedProcess(path);
            }
            catch (Exception e)
            {
                // A start failure is logged and reported to callers as a process exit.
                WriteLog.WriteError("打开微信失败:" + e.ToString());
                ConProcessExited();
            }
        }

        private void WechatLoadComplete()
        {
            // The timer fires at once and then every 100 ms on a thread-pool thread, so Tick never
            // runs on the UI thread.
            scannerTimer = new System.Threading.Timer(Tick, null, 0, 100);
            if (WechatEventHandle != null)
            {
                WechatEventHandle(this, 1);
            }
        }

        private void ConProcessExited()
        {
            // The timer is still null if the process exits before loading completes.
            if (scannerTimer != null)
            {
                scannerTimer.Dispose();
            }
            ProcessExitedHandle(this);
        }

        /// <summary>
        /// The first tick with a nonzero handle enumerates all windows; later ticks enumerate again
        /// only after the tracked handle stops being a window, following a 100 ms pause.
        /// </summary>
        void Tick(object data)
        {
            if (appContainer._processHwnd != IntPtr.Zero)
            {
                if (!runOnce)
                {
                    runOnce = true;
                    Win32API.EnumWindows(ADA_EnumWindowsProc, 0);
                }

                if (!Win32API.IsWindow(appContainer._processHwnd))
                {
                    Thread.Sleep(100);
                    Console.WriteLine("登录窗口消失了");
                    Win32API.EnumWindows(ADA_EnumWindowsProc, 0);
                }
            }
        }

        /// <summary>
        /// Called by EnumWindows for each top-level window; only visible windows owned by the
        /// embedded process are acted on, and returning true keeps the enumeration going.
        /// </summary>
        public bool ADA_EnumWindowsProc(int hWnd, int lParam)
        {
            int liPID = 0;
            System.Text.StringBuilder tsb = new System.Text.StringBuilder(256);
            Win32API.GetClassName(new IntPtr(hWnd), tsb, tsb.Capacity);
            Win32API.GetWindowThreadProcessId(new IntPtr(hWnd), out liPID);
            if (liPID == appContainer._process.Id && Win32API.IsWindowVisible(hWnd))
            {
                if (tsb.ToString() == "popupshadow")
                {
                    // A visible popupshadow-class window of this process is sent message 0x0010.
                    Win32API.SendMessage(new IntPtr(hWnd), 0x0010, 0, 0);
                }
                if (tsb.ToString() == "WeChatMainWndForPC")
                {
                    // The UI update and LoginSuccessHandle are queued through the Dispatcher
                    // because this callback runs on the timer thread.
                    Dispatcher.BeginInvoke((AsynUpdateUI)delegate
                    {
                        appContainer.updateTopWindow(new IntPtr(hWnd));
                        loginSuccess = true;
                        if (LoginSuccessHandle != null)
                        {
                            LoginSuccessHandle(this);
                        }

                    });
                    // Disposed on the timer thread without waiting for the queued update; the
                    // remaining windows of this enumeration are still visited.
                    scannerTimer.Dispose();
                }
            }
            return true;
        }

        public void updateTopWindow(IntPtr newWindow)
        {
            appContainer.updateTopWindow(newWindow);
        }

        public void CloseProcess()
        {
            appContainer.CloseProcess();
        }

        private void ContainerLoadComplete()
        {
            // Embeds the constructor's process, then starts the same 100 ms polling as
            // WechatLoadComplete, but without raising WechatEventHandle.
            appContainer.EmbedProcess(__process);
            appContainer.ProcessExitedHandle = ConProcessExited;
            scannerTimer = new System.Threading.Timer(Tick, null, 0, 100);
        }

        /// <summary>
        /// 截取开头是登录按钮
        /// </summary>
        /// <returns></returns>
        public System.Drawing.Bitmap Capture()
        {
            return GetWindowCapture(appContainer._processHwnd);
        }

        /// <summary>
        /// 截取宽50,高100
        /// </summary>
        /// <param name="hWnd"></param>
        /// <returns></returns>
        public System.Drawing.Bitmap GetWindowCapture(IntPtr hWnd)
        {
            // Returns null when the handle is not a window or when a GDI step fails; the caller
            // owns the returned bitmap and must dispose it.
            if (!Win32API.IsWindow(hWnd))
            {
                return null;
            }
            System.Drawing.Bitmap bmp = null;
            try
            {
                IntPtr hwindc = Win32API.GetWindowDC(hWnd);
                if (hwindc != IntPtr.Zero)
                {
                    IntPtr hmemdc = Win32API.CreateCompatibleDC(hwindc);
                    if (hmemdc != IntPtr.Zero)
                    {
                        // Only the top-left 50 by 100 area, scaled by the DPI factors, is
                        // captured; a factor of 1.5 gives a 75 by 150 bitmap.
                        IntPtr hbmp = Win32API.CreateCompatibleBitmap(hwindc, (int)(50 * SystemUtil.GetSystemDpiX()), (int)(100 * SystemUtil.GetSystemDpiY()));
                        if (hbmp != IntPtr.Zero)
                        {
                            IntPtr hprev = Win32API.SelectObject(hmemdc, hbmp);
                            Win32API.PrintWindow(hWnd, hmemdc, 0);
                            Win32API.SelectObject(hmemdc, hprev);
                            bmp = System.Drawing.Image.FromHbitmap(hbmp);
                            Win32API.DeleteObject(hbmp);
                        }
                        Win32API.DeleteDC(hmemdc);
                    }
                    Win32API.ReleaseDC(hWnd, hwindc);
                }
            }
            catch (Exception ex)
            {
                WriteLog.WriteError("读取图片异常:" + ex.Message);
            }

            return bmp;
        }

        /// <summary>
        /// 判断有没有新的消息
        /// </summary>
        /// <returns></returns>
        public bool haveNewMessage()
        {
            if (!loginSuccess)
            {
                return false;
            }

            Bitmap btIcon = Capture();
            if (btIcon == null)
            {
                return false;
            }
            // The pixel is scaled the same way as the capture: at factor 1.25 the point (38, 88)
            // becomes (47, 110). A red value of 101 or more returns true, and 100 returns false.
            Color pix = btIcon.GetPixel((int)(38 * SystemUtil.GetSystemDpiX()), (int)(88 * SystemUtil.GetSystemDpiY()));
            btIcon.Dispose();
            btIcon = null;
            return pix.R > 100;
        }
    }
}
