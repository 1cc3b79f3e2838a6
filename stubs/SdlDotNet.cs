// Stand-in for SDL.NET (SdlDotNet), which no registry serves: only the members Mobilus calls,
// each handed on to Tao.Sdl.
// Tao.Sdl lays SDL_Surface/SDL_PixelFormat out for 32-bit, so surface fields are read here at
// their native offsets (SDL_video.h) with Marshal.ReadInt32/ReadIntPtr, never PtrToStructure.
// Event structs hold no pointers before their used fields, so Tao's SDL_Event (24 bytes) is safe.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using Tao.Sdl;

namespace SdlDotNet
{
	/// <summary>
	/// Only these keys have names here. SDL.NET's Key names every SDL key, so other presses arrive
	/// as unnamed values.
	/// </summary>
	public enum Key { Escape = Sdl.SDLK_ESCAPE, Space = Sdl.SDLK_SPACE }
	public enum MouseButton { PrimaryButton = Sdl.SDL_BUTTON_LEFT }
	public enum Alphas { SourceAlpha = Sdl.SDL_SRCALPHA, SourceAlphaBlending = Sdl.SDL_SRCALPHA }

	public delegate void KeyboardEventHandler(object sender, KeyboardEventArgs e);
	public delegate void QuitEventHandler(object sender, QuitEventArgs e);
	public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
	public delegate void MouseMotionEventHandler(object sender, MouseMotionEventArgs e);

	public class KeyboardEventArgs : EventArgs
	{
		private Key key;
		internal KeyboardEventArgs(Key key) { this.key = key; }
		public Key Key { get { return key; } }
	}

	public class QuitEventArgs : EventArgs { }

	public class MouseButtonEventArgs : EventArgs
	{
		private MouseButton button; private bool pressed; private Point position;
		internal MouseButtonEventArgs(MouseButton button, bool pressed, Point position)
		{ this.button = button; this.pressed = pressed; this.position = position; }
		public MouseButton Button { get { return button; } }
		public bool ButtonPressed { get { return pressed; } }
		public Point Position { get { return position; } }
	}

	public class MouseMotionEventArgs : EventArgs
	{
		private int x, y;
		internal MouseMotionEventArgs(int x, int y) { this.x = x; this.y = y; }
		public int X { get { return x; } }
		public int Y { get { return y; } }
	}

	public static class Events
	{
		public static event KeyboardEventHandler KeyboardDown;
		public static event QuitEventHandler Quit;
		public static event MouseButtonEventHandler MouseButtonDown;
		public static event MouseButtonEventHandler MouseButtonUp;
		public static event MouseMotionEventHandler MouseMotion;

		// Handles at most one pending event; true if there was one.
		public static bool Poll()
		{
			Sdl.SDL_Event ev;
			if (Sdl.SDL_PollEvent(out ev) == 0) return false;
			// Only these event kinds are raised; others are consumed and dropped. SDL.NET also
			// raises key-up, resize and more.
			switch (ev.type)
			{
				case Sdl.SDL_KEYDOWN:
					if (KeyboardDown != null) KeyboardDown(null, new KeyboardEventArgs((Key)ev.key.keysym.sym));
					break;
				case Sdl.SDL_QUIT:
					if (Quit != null) Quit(null, new QuitEventArgs());
					break;
				case Sdl.SDL_MOUSEBUTTONDOWN:
				case Sdl.SDL_MOUSEBUTTONUP:
					bool down = ev.type == Sdl.SDL_MOUSEBUTTONDOWN;
					MouseButtonEventHandler h = down ? MouseButtonDown : MouseButtonUp;
					if (h != null) h(null, new MouseButtonEventArgs((MouseButton)ev.button.button, down,
						new Point((ushort)ev.button.x, (ushort)ev.button.y)));
					break;
				case Sdl.SDL_MOUSEMOTION:
					if (MouseMotion != null) MouseMotion(null, new MouseMotionEventArgs((ushort)ev.motion.x, (ushort)ev.motion.y));
					break;
			}
			return true;
		}
	}

	public static class Video
	{
		private static Surface screen;
		public static Surface Screen { get { return screen; } }

		// A plain software window; the bool (SDL.NET's frame/resize choice) is ignored.
		public static Surface SetVideoModeWindow(int width, int height, int bpp, bool x)
		{
			if (Sdl.SDL_WasInit(Sdl.SDL_INIT_VIDEO) == 0 && Sdl.SDL_InitSubSystem(Sdl.SDL_INIT_VIDEO) != 0)
				throw new Exception(Sdl.SDL_GetError());
			IntPtr s = Sdl.SDL_SetVideoMode(width, height, bpp, Sdl.SDL_SWSURFACE);
			if (s == IntPtr.Zero) throw new Exception(Sdl.SDL_GetError());
			screen = new Surface(s, true);
			return screen;
		}

		// Native paths: SDL opens them itself, so '\' becomes '/' on Unix (MONO_IOMAP fixes managed IO only).
		internal static string NativePath(string path)
		{
			return Path.DirectorySeparatorChar == '/' ? path.Replace('\\', '/') : path;
		}
	}

	public class Surface : IDisposable
	{
		private IntPtr handle;
		private bool isScreen;
		private Color transparentColor = Color.Black;

		internal Surface(IntPtr handle, bool isScreen) { this.handle = handle; this.isScreen = isScreen; }

		internal static Surface Wrap(IntPtr s)
		{
			if (s == IntPtr.Zero) throw new Exception(Sdl.SDL_GetError());
			return new Surface(s, false);
		}

		// A plain 32-bit software surface (no alpha channel), cleared to black.
		public Surface(int width, int height)
		{
			handle = Sdl.SDL_CreateRGBSurface(Sdl.SDL_SWSURFACE, width, height, 32, 0xFF0000, 0xFF00, 0xFF, 0);
			if (handle == IntPtr.Zero) throw new Exception(Sdl.SDL_GetError());
		}

		public Surface(string imageFile)
		{
			handle = SdlImage.IMG_Load(Video.NativePath(imageFile));
			if (handle == IntPtr.Zero) throw new Exception("Could not load image " + imageFile + ": " + Sdl.SDL_GetError());
		}

		// Native SDL_Surface: Uint32 flags; SDL_PixelFormat *format; int w, h; ...
		private IntPtr Format { get { return Marshal.ReadIntPtr(handle, IntPtr.Size); } }
		public int Width { get { return Marshal.ReadInt32(handle, 2 * IntPtr.Size); } }
		public int Height { get { return Marshal.ReadInt32(handle, 2 * IntPtr.Size + 4); } }

		private int Map(Color c) { return Sdl.SDL_MapRGB(Format, c.R, c.G, c.B); }
		private static int Gfx(Color c) { return unchecked((int)((uint)c.R << 24 | (uint)c.G << 16 | (uint)c.B << 8 | c.A)); }
		private static Sdl.SDL_Rect R(int x, int y, int w, int h) { return new Sdl.SDL_Rect((short)x, (short)y, (short)w, (short)h); }

		private void BlitRect(Surface src, int x, int y, Sdl.SDL_Rect from)
		{
			Sdl.SDL_Rect to = R(x, y, 0, 0);
			Sdl.SDL_BlitSurface(src.handle, ref from, handle, ref to); // failures (e.g. locked) are ignored
		}
		public void Blit(Surface src) { BlitRect(src, 0, 0, R(0, 0, src.Width, src.Height)); }
		public void Blit(Surface src, Point destination) { BlitRect(src, destination.X, destination.Y, R(0, 0, src.Width, src.Height)); }
		public void Blit(Surface src, Point destination, Rectangle sourceRect)
		{ BlitRect(src, destination.X, destination.Y, R(sourceRect.X, sourceRect.Y, sourceRect.Width, sourceRect.Height)); }
		public void Blit(Surface src, Rectangle destination) { Blit(src, destination.Location); }
		public void Blit(Surface src, Rectangle destination, Rectangle sourceRect) { Blit(src, destination.Location, sourceRect); }

		public void Fill(Color color)
		{
			Sdl.SDL_Rect all = R(0, 0, Width, Height);
			Sdl.SDL_FillRect(handle, ref all, Map(color));
		}

		// No-ops: SDL 1.2 refuses blits to or from a locked surface, nothing here touches pixels
		// directly, and SDL_gfx locks by itself when SDL_MUSTLOCK asks for it.
		public void Lock() { }
		public void Unlock() { }

		public void SetAlpha(Alphas flags, byte alpha) { Sdl.SDL_SetAlpha(handle, (int)flags, alpha); }

		// Display format (with an alpha channel when asked); 'hardware' is ignored.
		public Surface Convert(Surface s, bool hardware, bool alpha)
		{
			return Wrap(alpha ? Sdl.SDL_DisplayFormatAlpha(s.handle) : Sdl.SDL_DisplayFormat(s.handle));
		}

		// Setting it sets and turns on the colour key; Transparent turns it on/off.
		public Color TransparentColor
		{
			set { transparentColor = value; Sdl.SDL_SetColorKey(handle, Sdl.SDL_SRCCOLORKEY, Map(value)); }
		}
		public bool Transparent
		{
			set { Sdl.SDL_SetColorKey(handle, value ? Sdl.SDL_SRCCOLORKEY : 0, value ? Map(transparentColor) : 0); }
		}
		public byte AlphaValue
		{
			set { Sdl.SDL_SetAlpha(handle, Sdl.SDL_SRCALPHA, value); }
		}

		// A System.Drawing copy, read back from SDL's own BMP writer.
		public Bitmap Bitmap
		{
			get
			{
				string file = Path.GetTempFileName();
				Sdl.SDL_SaveBMP(handle, file);
				Bitmap b = new Bitmap(new MemoryStream(File.ReadAllBytes(file)));
				File.Delete(file);
				return b;
			}
		}

		// Rectangles are clipped to the surface: SDL_UpdateRects itself does not.
		public void Update(RectangleCollection rects)
		{
			Rectangle bounds = new Rectangle(0, 0, Width, Height);
			Sdl.SDL_Rect[] r = new Sdl.SDL_Rect[rects.Count];
			int n = 0;
			foreach (Rectangle rect in rects)
			{
				Rectangle c = Rectangle.Intersect(rect, bounds);
				if (c.Width > 0 && c.Height > 0) r[n++] = R(c.X, c.Y, c.Width, c.Height);
			}
			if (n > 0) Sdl.SDL_UpdateRects(handle, n, r);
		}

		private static void Split(Polygon p, out short[] vx, out short[] vy)
		{
			vx = new short[p.Points.Length]; vy = new short[p.Points.Length];
			for (int i = 0; i < vx.Length; i++) { vx[i] = (short)p.Points[i].X; vy[i] = (short)p.Points[i].Y; }
		}
		public void DrawPolygon(Polygon polygon, Color color)
		{
			short[] vx, vy; Split(polygon, out vx, out vy);
			SdlGfx.polygonColor(handle, vx, vy, vx.Length, Gfx(color));
		}
		public void DrawFilledPolygon(Polygon polygon, Color color)
		{
			short[] vx, vy; Split(polygon, out vx, out vy);
			SdlGfx.filledPolygonColor(handle, vx, vy, vx.Length, Gfx(color));
		}
		public void DrawFilledCircle(Circle circle, Color color)
		{ SdlGfx.filledCircleColor(handle, circle.x, circle.y, circle.r, Gfx(color)); }
		public void DrawBox(Box box, Color color)
		{ SdlGfx.rectangleColor(handle, (short)box.a.X, (short)box.a.Y, (short)box.b.X, (short)box.b.Y, Gfx(color)); }

		// The screen belongs to SDL_SetVideoMode and is never freed.
		public void Dispose()
		{
			if (isScreen || handle == IntPtr.Zero) return;
			Sdl.SDL_FreeSurface(handle);
			handle = IntPtr.Zero;
		}
	}

	public class Font
	{
		private IntPtr handle;

		public Font(string file, int size)
		{
			if (SdlTtf.TTF_WasInit() == 0 && SdlTtf.TTF_Init() != 0) throw new Exception(Sdl.SDL_GetError());
			handle = SdlTtf.TTF_OpenFont(Video.NativePath(file), size);
			if (handle == IntPtr.Zero) throw new Exception("Could not open font " + file + ": " + Sdl.SDL_GetError());
		}

		private static Sdl.SDL_Color C(Color c) { return new Sdl.SDL_Color(c.R, c.G, c.B); }

		// Empty text makes SDL_ttf return NULL: hand back a 1x1 fully transparent surface instead.
		private static Surface Result(IntPtr s, string text)
		{
			if (s != IntPtr.Zero || (text != null && text.Length > 0)) return Surface.Wrap(s);
			return Surface.Wrap(Sdl.SDL_CreateRGBSurface(Sdl.SDL_SRCALPHA, 1, 1, 32, 0xFF0000, 0xFF00, 0xFF, 0xFF000000));
		}

		// Strings go out as UTF-8 (Mono's default marshalling on Unix), so the UTF8 renderers are used.
		public Surface Render(string text, Color fore) { return Render(text, false, fore); }
		public Surface Render(string text, Color fore, Color back)
		{ return Result(SdlTtf.TTF_RenderUTF8_Shaded(handle, text, C(fore), C(back)), text); }
		public Surface Render(string text, bool antiAlias, Color fore)
		{
			return Result(antiAlias ? SdlTtf.TTF_RenderUTF8_Blended(handle, text, C(fore))
				: SdlTtf.TTF_RenderUTF8_Solid(handle, text, C(fore)), text);
		}

		public void Dispose() { SdlTtf.TTF_CloseFont(handle); }
	}

	public class Polygon
	{
		private Point[] points;
		public Polygon(Point[] points) { this.points = points; }
		public Point[] Points { get { return points; } }
	}

	public class Circle
	{
		internal short x, y, r;
		public Circle(short x, short y, short r) { this.x = x; this.y = y; this.r = r; }
	}

	public class Box
	{
		internal Point a, b;
		public Box(Point a, Point b) { this.a = a; this.b = b; }
	}

	public class RectangleCollection : Collection<Rectangle> { }
}
