/*
 * A WPF element that hosts a foreign top-level window as its child. BuildWindowCore creates a
 * plain child window to embed into and then raises LoadCompleteEvent. The client's window is
 * re-parented into it without caption and sizing border, and kept filling it on every resize.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using WechatTool.Util;

namespace WechatTool
{
    public class AppContainer : HwndHost
    {
        const int WS_CHILD = 0x40000000;
        const int WS_VISIBLE = 0x10000000;
        const int WS_CLIPCHILDREN = 0x02000000;
        const int WS_CAPTION = 0x00C00000;
        const int WS_THICKFRAME = 0x00040000;
        const int GWL_STYLE = -16;

        public delegate void ContainerLoadComplete();
        public ContainerLoadComplete LoadCompleteEvent;

        public delegate void ProcessLoadComplete();
        public ProcessLoadComplete ProcessLoadCompleteEvent;

        public delegate void ProcessExited();
        public ProcessExited ProcessExitedHandle;

        public Process _process;
        /// <summary>
        /// The window now embedded: first the process's main window, later the one passed to
        /// updateTopWindow.
        /// </summary>
        public IntPtr _processHwnd;
        private IntPtr hostHwnd;

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            hostHwnd = Win32API.CreateWindowEx(0, "static", "", WS_CHILD | WS_VISIBLE | WS_CLIPCHILDREN, 0, 0, 0, 0, hwndParent.Handle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            // Queued, so the handle returned below is in place when the callback runs.
            Dispatcher.BeginInvoke((Action)delegate
            {
                if (LoadCompleteEvent != null)
                {
                    LoadCompleteEvent();
                }
            });
            return new HandleRef(this, hostHwnd);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            Win32API.DestroyWindow(hwnd.Handle);
        }

        /// <summary>
        /// Starts the process, waits until it has a main window, embeds that window and raises
        /// ProcessLoadCompleteEvent. A failure to start throws to the caller.
        /// </summary>
        public void StartAndEmbedProcess(string path)
        {
            Process process = Process.Start(path);
            process.WaitForInputIdle();
            while (process.MainWindowHandle == IntPtr.Zero)
            {
                Thread.Sleep(100);
                process.Refresh();
            }
            EmbedProcess(process);
            if (ProcessLoadCompleteEvent != null)
            {
                ProcessLoadCompleteEvent();
            }
        }

        public void EmbedProcess(Process process)
        {
            _process = process;
            // Exited is raised on a thread-pool thread.
            _process.EnableRaisingEvents = true;
            _process.Exited += delegate
            {
                if (ProcessExitedHandle != null)
                {
                    ProcessExitedHandle();
                }
            };
            updateTopWindow(_process.MainWindowHandle);
        }

        public void updateTopWindow(IntPtr newWindow)
        {
            _processHwnd = newWindow;
            Win32API.SetParent(newWindow, hostHwnd);
            int style = Win32API.GetWindowLong(newWindow, GWL_STYLE);
            Win32API.SetWindowLong(newWindow, GWL_STYLE, style & ~(WS_CAPTION | WS_THICKFRAME));
            FillContainer(RenderSize);
        }

        public void CloseProcess()
        {
            if (_process != null && !_process.HasExited)
            {
                _process.Kill();
            }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            FillContainer(sizeInfo.NewSize);
        }

        /// <summary>
        /// Moves the embedded window to fill the container; the size is converted to device pixels.
        /// </summary>
        private void FillContainer(Size size)
        {
            if (_processHwnd != IntPtr.Zero)
            {
                HwndUtil.MoveWindow(_processHwnd, 0, 0, (int)(size.Width * SystemUtil.GetSystemDpiX()), (int)(size.Height * SystemUtil.GetSystemDpiY()), true);
            }
        }
    }
}
