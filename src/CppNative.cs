using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Interop;
using System.Windows;
using System.Security.Permissions;
using TELVAREN.BravaFen.Runner.View;

namespace TELVAREN.BravaFen.Runner
{
    /// <summary>
    /// Static P/Invoke surface over the native imaging library Vibe.dll; every entry uses the Cdecl
    /// calling convention, so a mismatch with the native exports would corrupt the stack.
    /// </summary>
    class CppNative
    {
        [DllImport("Vibe.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Initialize();

        [DllImport("Vibe.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Start(int deviceID);

        [DllImport("Vibe.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Stop();

        [DllImport("Vibe.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetDeviceExt();

        /// <summary>
        /// Hands a caller-owned frame buffer to the native side; the pointer must stay valid for
        /// the duration of the call.
        /// </summary>
        [DllImport("Vibe.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetImage(IntPtr frame, int width, int height);

        [DllImport("Vibe.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetFilter(int filter);

        /// <summary>
        /// Parameter order here is x, y, height, width, with height before width, unlike SetImage;
        /// keep callers in this order.
        /// </summary>
        [DllImport("Vibe.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ManualCrop(int x, int y, int height, int width);

        [DllImport("Vibe.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int TurnOffCrop();

        [DllImport("Vibe.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetDynamicCrop(bool value);

        /// <summary>
        /// A managed Bitmap cannot be a native return value, so the native bitmap comes back as a
        /// pointer.
        /// </summary>
        [DllImport("Vibe.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetBitmap();

        /// <summary>
        /// The struct is passed by reference so the native side can fill it in place; its layout
        /// must match the native definition.
        /// </summary>
        [DllImport("Vibe.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetFrame(ref ImageInfo imTemplate);
        
        [DllImport("Vibe.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetStretch(bool val);

        [DllImport("Vibe.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Brightness(int val);

        [DllImport("Vibe.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Contrast(double val);

        [DllImport("Vibe.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Details(int val);

        [DllImport("Vibe.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Mirror(bool val);

        [DllImport("Vibe.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void EnableHD(bool val);

        //Get

        [DllImport("Vibe.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetFilter();

        [DllImport("Vibe.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetCropType();

        [DllImport("Vibe.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IsStretched();

        [DllImport("Vibe.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetRectTop();

        [DllImport("Vibe.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetRectLeft();

        [DllImport("Vibe.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IsMirrored();

        [DllImport("Vibe.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetBrightness();

        [DllImport("Vibe.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern double GetContrast();

        [DllImport("Vibe.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetDetails();

        /// <summary>
        /// Returns an int status rather than bool, so callers compare against the native value
        /// instead of relying on marshalled truthiness.
        /// </summary>
        [DllImport("Vibe.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IsConnected();

        [DllImport("Vibe.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CheckCamConnection();

        /// <summary>
        /// Maps to RtlMoveMemory, which also handles overlapping ranges; Length is in bytes and
        /// both pointers must cover that many bytes.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "RtlMoveMemory")]
        public static extern void CopyMemory(IntPtr Destination, IntPtr Source, int Length);

        

        [DllImport("Vibe.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int FeedStarted();

    }
}
