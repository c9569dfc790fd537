using System;
using System.Runtime.InteropServices;
using DirectShowLib;

namespace Zalverex.JalteVio.Common.Helper
{
    /// <summary>
    /// Shows the property pages of a DirectShow filter (e.g. a camera's picture settings) in the
    /// system property frame. A filter that offers no pages shows nothing.
    /// </summary>
    public class PropertyPageHelper : IDisposable
    {
        private object filter;
        private ISpecifyPropertyPages pages;

        public PropertyPageHelper(IBaseFilter filter)
        {
            this.filter = filter;
            this.pages = filter as ISpecifyPropertyPages;
        }

        /// <summary>
        /// Shows the pages modal to the owner window (zero for none).
        /// </summary>
        public void Show(IntPtr owner)
        {
            if (pages == null)
            {
                return;
            }
            CAUUID cauuid;
            if (pages.GetPages(out cauuid) != 0)
            {
                return;
            }
            try
            {
                object unknown = filter;
                OleCreatePropertyFrame(owner, 0, 0, string.Empty, 1, ref unknown, cauuid.cElems, cauuid.pElems, 0, 0, IntPtr.Zero);
            }
            finally
            {
                Marshal.FreeCoTaskMem(cauuid.pElems);
            }
        }

        public void Dispose()
        {
            pages = null;
            filter = null;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct CAUUID
        {
            public int cElems;
            public IntPtr pElems;
        }

        [ComImport, Guid("B196B28B-BAB4-101A-B69C-00AA00341D07"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface ISpecifyPropertyPages
        {
            [PreserveSig]
            int GetPages(out CAUUID pPages);
        }

        [DllImport("oleaut32.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern int OleCreatePropertyFrame(IntPtr hwndOwner, int x, int y, string lpszCaption, int cObjects,
            [MarshalAs(UnmanagedType.Interface, ArraySubType = UnmanagedType.IUnknown)] ref object ppUnk,
            int cPages, IntPtr lpPageClsID, int lcid, int dwReserved, IntPtr lpvReserved);
    }
}
