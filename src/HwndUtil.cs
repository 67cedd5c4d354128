/*
 * Win32 helpers that act on other programs' windows. They bring a window to the front, put text,
 * images or a file on the clipboard and synthesize key presses. They also read window rectangles,
 * classify a window by class name, owning process name and title, and find or kill processes by
 * name. The public methods wrap user32, kernel32 and psapi imports declared in the class. Each
 * send method first calls its fill method and then presses Enter or Ctrl+Enter, chosen by
 * send_mode.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using WechatTool.Util;

namespace WechatTool
{
    class HwndUtil
    {
        // Constants that we need in the function call 从设备接口定义常数
        const int WM_KEYDOWN = 0x100;
        const int WM_KEYUP = 0x101;
        const int WM_CHAR = 0x102;
        /// <summary>
        /// Virtual-key codes passed to keybd_event.
        /// </summary>
        const int VK_RETURN = 13;
        const int VK_CONTROL = 17;

        // Declare external function 输入虚拟键值指
        [DllImport("user32", EntryPoint = "GetClassName")]
        static extern int GetClassName(
         IntPtr hWnd, //标识窗体
         StringBuilder lpString,//发送信息
         int nMaxCount //信息长度
         );


        //取得所屬行程ID值
        [DllImport("user32", EntryPoint = "GetWindowThreadProcessId")]
        static extern uint GetWindowThreadProcessId(
             IntPtr hWnd,
             out uint dwProcessId
        );

        //取得所屬行程識別文字
        [DllImport("user32", EntryPoint = "GetWindowText", SetLastError = true)]
        static extern int GetWindowText(
         IntPtr hWnd, //標識視窗
         StringBuilder lpString,  //發送資訊
         int nMaxCount //資訊長
         );

        //EnumChildWindows
        [DllImport("user32.dll", EntryPoint = "EnumChildWindows")]
        public static extern int EnumChildWindows(IntPtr hWndParent, CallBack lpfn, int lParam);

        //Func++
        public delegate bool CallBack(IntPtr hwnd, int lParam);
        //Func--

        [DllImport("user32", EntryPoint = "SetForegroundWindow")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        /// <summary>
        /// Declared with int parameters; InputStr uses it to deliver one WM_CHAR per byte, each
        /// call returning only after the target has handled it.
        /// </summary>
        [DllImport("user32", EntryPoint = "SendMessage")]
        private static extern int SendMessage(
          IntPtr hWnd, // handle to destination window 要把消息传送的窗口句柄
          int Msg, // message  发送的消息
          int wParam, // first message parameter  一个32bit（int 类型）的消息参数
          int lParam // second message parameter  一个32bit的消息参数
          );
        [DllImport("user32", EntryPoint = "GetForegroundWindow", ExactSpelling = true, CharSet = CharSet.Auto)]
        private static extern IntPtr GetForegroundWindow();
        /// <summary>
        /// Fills the RECT with the window bounds in screen pixels, which HwndGetRect then converts.
        /// </summary>
        [DllImport("user32", EntryPoint = "GetWindowRect")]
        private static extern bool GetWindowRect(IntPtr hWnd, ref RECT lpRect);
        [DllImport("User32.dll", EntryPoint = "FindWindowEx")]
        public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpClassName, string lpWindowName);
        [DllImport("user32.dll", EntryPoint = "IsIconic")]
        public static extern bool IsIconic(IntPtr hWnd);
        [DllImport("user32.dll", EntryPoint = "IsWindow")]
        public static extern bool IsWindow(IntPtr hWnd);
        [DllImport("user32", EntryPoint = "keybd_event")]
        public static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);
        [DllImport("user32.dll", EntryPoint = "MoveWindow")]
        public static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);
        /// <summary>
        /// Public wrappers that expose the private foreground-window imports to other classes.
        /// </summary>
        public static IntPtr getForegroundWindow()
        {
            return GetForegroundWindow();
        }
        //Func--
        public static void setForegroundWindow(IntPtr hwnd)
        {
            SetForegroundWindow(hwnd);
        }
        /// <summary>
        /// Fields follow the Win32 RECT order left, top, right, bottom, which passing it by ref to
        /// GetWindowRect relies on.
        /// </summary>
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        #region Fuction
        /// <summary>
        /// Returns true only for a window owned by the current process. A window whose owner's
        /// module name equals the executable compared first is rejected before the id test. An
        /// owner whose name cannot be read yields an empty name, so only the process id decides.
        /// </summary>
        public static bool isSelfHwnd(IntPtr hwnd)
        {
            uint nProcessID = 0;
            GetWindowThreadProcessId(hwnd, out nProcessID);
            if (GetProcessName(nProcessID).ToLower() == "wechat.exe")
            {
                return false;
            }
            if (nProcessID == Process.GetCurrentProcess().Id)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 发送文本消息
        /// </summary>
        /// <param name="hwnd">微信窗口句柄</param>
        /// <param name="text">要发送的文本数据</param>
        /// <param name="send_mode">发送模式</param>
        public static void HwndSendText(IntPtr hwnd, string text, int send_mode)
        {
            // send_mode 0 presses and releases Enter; any other value holds Ctrl with Enter and
            // releases Ctrl first. The keys go to whatever window has focus, which HwndSetText has
            // just brought to the front.
            HwndSetText(hwnd, text);
            if (send_mode == 0)
            {
                keybd_event(VK_RETURN, 0, 0, 0);
                keybd_event(VK_RETURN, 0, (int)KeyboardEvent.KEYEVENTF_KEYUP, 0);
            }
            else
            {
                keybd_event(VK_CONTROL, 0, 0, 0);
                keybd_event(VK_RETURN, 0, 0, 0);
                keybd_event(VK_CONTROL, 0, (int)KeyboardEvent.KEYEVENTF_KEYUP, 0);
                keybd_event(VK_RETURN, 0, (int)KeyboardEvent.KEYEVENTF_KEYUP, 0);
            }
        }

        /// <summary>
        /// 发送图片
        /// </summary>
        /// <param name="hwnd">微信窗口句柄</param>
        /// <param name="image">要发送的图片数据</param>
        /// <param name="send_mode">发送模式</param>
        public static void HwndSendImage(IntPtr hwnd, BitmapImage image, int send_mode)
        {
            // Same key sequence as HwndSendText, sent right after HwndSetImage with no wait in
            // between.
            HwndSetImage(hwnd, image);
            if (send_mode == 0)
            {
                keybd_event(VK_RETURN, 0, 0, 0);
                keybd_event(VK_RETURN, 0, (int)KeyboardEvent.KEYEVENTF_KEYUP, 0);
            }
            else
            {
                keybd_event(VK_CONTROL, 0, 0, 0);
                keybd_event(VK_RETURN, 0, 0, 0);
                keybd_event(VK_CONTROL, 0, (int)KeyboardEvent.KEYEVENTF_KEYUP, 0);
                keybd_event(VK_RETURN, 0, (int)KeyboardEvent.KEYEVENTF_KEYUP, 0);
            }
        }

        /// <summary>
        /// 发送文件
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="file_path"></param>
        /// <param name="send_mode"></param>
        public static void HwndSendFile(IntPtr hwnd, string file_path, int send_mode)
        {
            // Same key sequence as HwndSendText, with the file path supplied through HwndSetFile.
            HwndSetFile(hwnd, file_path);
            if (send_mode == 0)
            {
                keybd_event(VK_RETURN, 0, 0, 0);
                keybd_event(VK_RETURN, 0, (int)KeyboardEvent.KEYEVENTF_KEYUP, 0);
            }
            else
            {
                keybd_event(VK_CONTROL, 0, 0, 0);
                keybd_event(VK_RETURN, 0, 0, 0);
                keybd_event(VK_CONTROL, 0, (int)KeyboardEvent.KEYEVENTF_KEYUP, 0);
                keybd_event(VK_RETURN, 0, (int)KeyboardEvent.KEYEVENTF_KEYUP, 0);
            }
        }

        /// <summary>
        /// 填充文本编辑框
        /// </summary>
        /// <param name="hwnd">微信窗口句柄</param>
        /// <param name="text">要发送的文本数据</param>
        public static void HwndSetText(IntPtr hwnd, string text)
        {


            // The window is raised before the loop so that every synthesized chord below lands in
            // it.
            SetForegroundWindow(hwnd);

            // SystemUtil.GetObjectList splits the text into items. Each item in turn is placed on
            // the clipboard and followed by a Ctrl+0x56 chord.
            ArrayList list = SystemUtil.GetObjectList(text);
            foreach (object item in list)
            {
                // Images are recognized by comparing the runtime type name, so a subclass of
                // BitmapImage takes the string branch.
                if (item.GetType().ToString() == "System.Windows.Media.Imaging.BitmapImage")
                {
                    Clipboard.SetImage(item as BitmapImage);
                }
                else
                {
                    try
                    {
                        // A non-string item becomes null here. The resulting exception, like any
                        // clipboard failure, skips the item, so no stale clipboard content is pasted.
                        Clipboard.SetDataObject(item as string);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }

                keybd_event(VK_CONTROL, 0, 0, 0);
                keybd_event(0x56, 0, 0, 0);
                keybd_event(VK_CONTROL, 0, (int)KeyboardEvent.KEYEVENTF_KEYUP, 0);
                keybd_event(0x56, 0, (int)KeyboardEvent.KEYEVENTF_KEYUP, 0);
                // The 50 ms pause gives the target time before the next item replaces the
                // clipboard contents.
                System.Threading.Thread.Sleep(50);
            }
        }

        /// <summary>
        /// 填充文件
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="file_path"></param>
        public static void HwndSetFile(IntPtr hwnd, string file_path)
        {
            // The clipboard gets a one-entry file drop list before the window is raised. No pause
            // follows, so HwndSendFile's Enter comes straight after.
            System.Windows.Clipboard.SetFileDropList(new StringCollection() { file_path });

            SetForegroundWindow(hwnd);
            keybd_event(VK_CONTROL, 0, 0, 0);
            keybd_event(0x56, 0, 0, 0);
            keybd_event(VK_CONTROL, 0, (int)KeyboardEvent.KEYEVENTF_KEYUP, 0);
            keybd_event(0x56, 0, (int)KeyboardEvent.KEYEVENTF_KEYUP, 0);
        }



        /// <summary>
        /// 填充图片
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="image"></param>
        public static void HwndSetImage(IntPtr hwnd, BitmapImage image)
        {
            // WPF Clipboard calls such as this one must run on an STA thread.
            System.Windows.Clipboard.SetImage(image);

            SetForegroundWindow(hwnd);
            keybd_event(VK_CONTROL, 0, 0, 0);
            keybd_event(0x56, 0, 0, 0);
            keybd_event(VK_CONTROL, 0, (int)KeyboardEvent.KEYEVENTF_KEYUP, 0);
            keybd_event(0x56, 0, (int)KeyboardEvent.KEYEVENTF_KEYUP, 0);
        }

        /// <summary>
        /// 获取窗口坐标点
        /// </summary>
        /// <param name="hwnd">窗口句柄</param>
        /// <returns>坐标点RECT</returns>
        public static RECT HwndGetRect(IntPtr hwnd)
        {
            // Divides screen pixels by the DPI factors and truncates; Left 301 at factor 1.5
            // becomes 200. The result of GetWindowRect is not checked, so a failed call returns
            // all zeros.
            RECT rect = new RECT();
            GetWindowRect(hwnd, ref rect);

            rect.Left = (int)(rect.Left / SystemUtil.GetSystemDpiX());
            rect.Right = (int)(rect.Right / SystemUtil.GetSystemDpiX());

            rect.Top = (int)(rect.Top / SystemUtil.GetSystemDpiY());
            rect.Bottom = (int)(rect.Bottom / SystemUtil.GetSystemDpiY());

            return rect; //顺序: left top right bottom
        }

        /// <summary>
        /// 检查窗口是否最小化或已隐藏
        /// </summary>
        /// <param name="hwnd">要检查的窗口句柄</param>
        /// <returns></returns>
        public static bool HwndIsHidden(IntPtr hwnd)
        {
            // IsIconic is tested first; a handle that is no longer a window also counts as hidden.
            return IsIconic(hwnd) || !IsWindow(hwnd);
        }

        /// <summary>
        /// 判断窗口类型 1:QQ聊天窗口 2:微信聊天窗口 3:钉钉聊天窗口 4:阿里聊天窗口 -1:其它窗口
        /// </summary>
        /// <param name="hwnd"></param>
        /// <returns></returns>
        public static int HwndRECG(IntPtr hwnd)
        {
            // Tests run in a fixed order: class name, then owning process module name, then for
            // some the title, and the first full match returns. Codes: 1 for the first class in
            // either of two executables, 2 for the main-window or menu class in one executable, 3
            // or 4 for StandardFrame depending on process and title keyword, 3 also for the second
            // StandardFrame class, 5 for the login class in any process, and -1 otherwise. Each
            // class name is written to the console.
            StringBuilder strClassName = new StringBuilder(256);
            GetClassName(hwnd, strClassName, strClassName.Capacity);
            Console.WriteLine("所有---" + strClassName.ToString());
            if (strClassName.ToString() == "TXGuiFoundation") //QQ | 腾讯TIM
            {
                uint nProcessID = 0;
                GetWindowThreadProcessId(hwnd, out nProcessID); //根据调用函数的文件名取出程序名标记
                if (GetProcessName(nProcessID).ToLower() == "qq.exe") //QQ
                {
                    GetWindowText(hwnd, strClassName, strClassName.Capacity);
                    Console.WriteLine("QQ--" + strClassName.ToString());
                    // A title passes only if it is non-empty and not exactly one of these 14
                    // strings; otherwise this branch does not return.
                    string[] strQQWinList = { "QQ", "应用管理器", "微云", "中转站", "自选股", "下线通知", "查找", "发起多人聊天", "系统设置", "消息设置", "更改外观", "消息管理器", "腾讯网迷你版", "提示" };
                    if (strClassName.ToString().Length > 0 && !strQQWinList.Contains<string>(strClassName.ToString()))
                    {
                        return 1;
                    }
                }
                if (GetProcessName(nProcessID).ToLower() == "tim.exe") //TIM
                {
                    //标题匹配
                    GetWindowText(hwnd, strClassName, strClassName.Capacity);
                    // For this second executable the title is read but not tested, so any window
                    // of this class returns 1.
                    return 1;
                }
            }
            if (strClassName.ToString() == "WeChatMainWndForPC")//微信
            {
                uint nProcessID = 0;
                GetWindowThreadProcessId(hwnd, out nProcessID); //通过调用LoadLibrary的模块句柄得到主程序名称标记
                if (GetProcessName(nProcessID).ToLower() == "wechat.exe")
                {
                    //标题匹配
                    GetWindowText(hwnd, strClassName, strClassName.Capacity);
                    // The title must contain the compared keyword; a title without it does not
                    // return 2 from this branch.
                    if (strClassName.ToString().IndexOf("微信") >= 0)
                    {
                        return 2;
                    }
                }
            }
            if (strClassName.ToString() == "CMenuWnd") //右键菜单
            {
                uint nProcessID = 0;
                GetWindowThreadProcessId(hwnd, out nProcessID); //根据调用函数的文件名取出程序名标记
                if (GetProcessName(nProcessID).ToLower() == "wechat.exe")
                {
                    // Menu-class windows owned by the same executable also count as code 2.
                    return 2;
                }
            }
            if (strClassName.ToString() == "WeChatLoginWndForPC") //微信登录
            {
                uint nProcessID = 0;
                GetWindowThreadProcessId(hwnd, out nProcessID); //根据调用函数的文件名取出程序名标记

                Console.Write("Process ID:" + nProcessID.ToString());
                // Returns 5 without checking which process owns the login-class window; the id is
                // only written to the console.
                return 5;
            }
            if (strClassName.ToString() == "StandardFrame") //钉钉 //10
            {
                uint nProcessID = 0;
                GetWindowThreadProcessId(hwnd, out nProcessID); //根据调用函数的文件名取出程序名标记
                Console.Write("Process ID:" + nProcessID.ToString());
                if (GetProcessName(nProcessID).ToLower() == "dingtalk.exe")
                {
                    //标题匹配
                    GetWindowText(hwnd, strClassName, strClassName.Capacity);
                    Console.WriteLine(strClassName.ToString());
                    // Code 3 needs the first process name and a title containing its keyword. Code
                    // 4 needs the other process name and its own title keyword.
                    if (strClassName.ToString().IndexOf("钉钉") >= 0)
                    {
                        return 3;
                    }
                }
                if (GetProcessName(nProcessID).ToLower() == "aliworkbench.exe") //阿里
                {
                    //标题匹配
                    GetWindowText(hwnd, strClassName, strClassName.Capacity);
                    Console.WriteLine(strClassName.ToString());
                    if (strClassName.ToString().IndexOf("接待中心") >= 0)
                    {
                        return 4;
                    }
                }
            }

            // A second class name that can also yield code 3, under the same process and title
            // test.
            if (strClassName.ToString() == "StandardFrame_DingTalk") //钉钉QQ掉线提示窗口
            {
                uint nProcessID = 0;
                GetWindowThreadProcessId(hwnd, out nProcessID); //根据调用函数的文件名取出程序名标记
                if (GetProcessName(nProcessID).ToLower() == "dingtalk.exe")
                {
                    //标题匹配
                    GetWindowText(hwnd, strClassName, strClassName.Capacity);
                    Console.WriteLine(strClassName.ToString());
                    if (strClassName.ToString().IndexOf("钉钉") >= 0)
                    {
                        return 3;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        ///  根据PID返回程序名称标记,用于判断
        /// </summary>
        /// <param name="AProcessId">程序PID</param>
        /// <returns></returns>
        static string GetProcessName(uint AProcessId)
        {
            StringBuilder ProcessName = new StringBuilder(256);      //存储程序名称
            // Opens the process with query and memory-read rights. If that fails, the zero handle
            // makes GetModuleBaseName return 0, so the result is an empty string.
            IntPtr hProcess = OpenProcess(PROCESS_QUERY_INFORMATION | PROCESS_VM_READ, false, AProcessId);//获得进程句柄
            try
            {
                //打印程序名称
                if (GetModuleBaseName(hProcess, IntPtr.Zero, ProcessName, (uint)ProcessName.Capacity) > 0)
                {
                    return ProcessName.ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            finally
            {
                // The handle is closed on every path, including an exception from the name lookup.
                CloseHandle(hProcess);//关闭进程句柄
            }
        }

        /* Preset some functions. */
        /// <summary>
        /// 检查指定名称的进程是否已启动。   
        /// </summary>
        public static bool IsProcessStarted(string processName)
        {
            // processName is matched the way Process.GetProcessesByName expects, without the .exe
            // extension.
            Process[] temp = Process.GetProcessesByName(processName);       //获取指定进程名的进程列表    
            if (temp.Length > 0)                  //如果数组长度大于0，说明已经存在该进程    
                return true;
            else
                return false;
        }

        /// <summary>
        /// 杀死指定名称的进程
        /// </summary>
        /// <returns>成功返回 true; 否则 false</returns>
        /// <param name="processName">进程名</param>
        public static bool killProcess(string processName)
        {
            Process[] temp = Process.GetProcessesByName(processName);       //获取指定进程名的进程列表    
            if (temp.Length > 0)
            {
                // Kills only the first process returned. True means one was found and Kill was
                // called, and an exception from Kill propagates to the caller.
                temp[0].Kill();
                return true;
            }
            else
                return false;
        }

        /// <summary>
        ///模拟键盘发送输入字符。   
        /// </summary>
        /// <param name="myIntPtr" >焦点所在的窗口指针</param>
        /// <param name="Input"  >要输入的字符串</param>       
        static void InputStr(IntPtr myIntPtr, string Input)
        {
            // Each character becomes one ASCII byte sent as WM_CHAR; Encoding.ASCII turns
            // characters outside that range into '?'.
            byte[] ch = Encoding.ASCII.GetBytes(Input);
            for (int i = 0; i < ch.Length; i++)             //循环向窗口发送各个字符     
            {
                SendMessage(myIntPtr, WM_CHAR, ch[i], 0);
            }
        }
        #endregion

        #region SetFocusByPID
        /// <summary>
        /// Values match the uCmd codes taken by the GetWindow import below.
        /// </summary>
        enum GetWindowCmd : uint
        {
            GW_HWNDFIRST = 0,
            GW_HWNDLAST = 1,
            GW_HWNDNEXT = 2,
            GW_HWNDPREV = 3,
            GW_OWNER = 4,
            GW_CHILD = 5,
            GW_ENABLEDPOPUP = 6
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr GetWindow(IntPtr hWnd,
        GetWindowCmd uCmd);
        #endregion

        #region FindTopProcess

        [DllImport("kernel32", EntryPoint = "OpenProcess")]
        static extern IntPtr OpenProcess(uint dwDesiredAccess,
          bool bInheritHandle,
          uint dwProcessId);

        [DllImport("kernel32", EntryPoint = "CloseHandle")]
        static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// nSize counts characters. GetProcessName passes its 256-character buffer capacity and a
        /// null module to get the executable's own name.
        /// </summary>
        [DllImport("psapi.dll", EntryPoint = "GetModuleBaseName")]
        static extern uint GetModuleBaseName(
          IntPtr hProcess,//获得进程句柄
          IntPtr hModule,//为NULL
          StringBuilder lpBaseName,//输出缓冲区
          uint nSize//输出缓冲区大小，最大MAX_PATH
          );

        //设置权限
        const uint PROCESS_QUERY_INFORMATION = 0x00000400;
        /// <summary>
        /// Combined with PROCESS_QUERY_INFORMATION in GetProcessName as the access mask passed to
        /// OpenProcess.
        /// </summary>
        const uint PROCESS_VM_READ = 0x00000010;

        #endregion
    }
}
