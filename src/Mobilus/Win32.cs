/*
 * Declares user32.dll entry points that size, place, raise, reparent and restyle windows by
 * handle; each is a bare P/Invoke, so results come back exactly as user32 gives them.
 */
namespace Mobilus
{
	using System;
	using System.Runtime.InteropServices;

	//The Windows host's user32 calls (off Windows, stubs/user32.c stands in for them)
	public class Win32
	{
		/// <summary>
		/// Sequential layout keeps the four ints in the order GetClientRect writes them through its
		/// ref parameter.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct Rect
		{
			public int Left, Top, Right, Bottom;
		}

		/// <summary>
		/// Flags lets the two styles be combined with | and tested with &amp;.
		/// </summary>
		[Flags]
		public enum WindowStyles : uint
		{
			WS_VISIBLE = 0x10000000,
			WS_CHILD = 0x40000000
		}

		[DllImport("user32.dll")]
		public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

		[DllImport("user32.dll")]
		public static extern bool GetClientRect(IntPtr hWnd, ref Rect lpRect);

		[DllImport("user32.dll")]
		public static extern IntPtr GetDesktopWindow();

		[DllImport("user32.dll")]
		public static extern bool BringWindowToTop(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

		[DllImport("user32.dll")]
		public static extern WindowStyles GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("user32.dll")]
		public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
	}
}
