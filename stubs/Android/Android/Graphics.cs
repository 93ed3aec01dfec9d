// Stand-in for Mono.Android (Android.Graphics, .Drawables, .Drawables.Shapes): only the members the app calls.
using System;
using System.IO;
using Android.Content.Res;

namespace Android.Graphics
{
    public partial struct Color
    {
        readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public Color(int r, int g, int b, int a)
        {
            argb = (a & 0xff) << 24 | (r & 0xff) << 16 | (g & 0xff) << 8 | (b & 0xff);
        }

        public static Color Red
        {
            get { return new Color(255, 0, 0, 255); }
        }

        public static Color DarkGreen
        {
            get { return new Color(0, 100, 0, 255); }
        }

        public int ToArgb()
        {
            return argb;
        }

        public static implicit operator int(Color color)
        {
            return color.argb;
        }

        public override string ToString()
        {
            return "#" + ((uint)argb).ToString("X8");
        }
    }

    public partial class Point : Java.Lang.Object
    {
        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }

        public int Y { get; set; }
    }

    public partial class RectF : Java.Lang.Object
    {
        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public float Left { get; set; }

        public float Top { get; set; }

        public float Right { get; set; }

        public float Bottom { get; set; }

        public float Width()
        {
            return Right - Left;
        }

        public float Height()
        {
            return Bottom - Top;
        }

        public override string ToString()
        {
            return "RectF(" + Left + ", " + Top + ", " + Right + ", " + Bottom + ")";
        }
    }

    /// <summary>A 3x3 affine matrix; a new one is the identity.</summary>
    public partial class Matrix : Java.Lang.Object
    {
        readonly float[] values = { 1, 0, 0, 0, 1, 0, 0, 0, 1 };

        public Matrix()
        {
        }

        public void SetScale(float sx, float sy)
        {
            values[0] = sx;
            values[1] = values[2] = values[3] = values[5] = 0;
            values[4] = sy;
        }

        public bool PostTranslate(float dx, float dy)
        {
            values[2] += dx;
            values[5] += dy;
            return true;
        }

        public bool MapRect(RectF rect)
        {
            // Only the top-left and bottom-right corners are mapped, while Android maps all four
            // corners; since SetScale and PostTranslate always leave values[1] and values[3] at
            // zero, the resulting bounds agree.
            float x1 = values[0] * rect.Left + values[1] * rect.Top + values[2];
            float y1 = values[3] * rect.Left + values[4] * rect.Top + values[5];
            float x2 = values[0] * rect.Right + values[1] * rect.Bottom + values[2];
            float y2 = values[3] * rect.Right + values[4] * rect.Bottom + values[5];
            rect.Left = Math.Min(x1, x2);
            rect.Top = Math.Min(y1, y2);
            rect.Right = Math.Max(x1, x2);
            rect.Bottom = Math.Max(y1, y2);
            return values[1] == 0 && values[3] == 0;
        }
    }

    public partial class Bitmap : Java.Lang.Object
    {
        internal Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }
    }

    /// <summary>Decodes only the image header (PNG, GIF, JPEG): the stand-in bitmap has a size and no pixels.</summary>
    public static partial class BitmapFactory
    {
        public static Bitmap DecodeStream(Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                byte[] data = memory.ToArray();
                return DecodeByteArray(data, 0, data.Length);
            }
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var d = new ArraySegment<byte>(data, offset, length);
            // Only PNG, GIF and JPEG headers are recognised here, so any other data, WebP or BMP
            // included, gives null, unlike Android, which decodes those formats.
            if (length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                return new Bitmap(BigEndian(d, 16, 4), BigEndian(d, 20, 4));
            }
            if (length >= 10 && d[0] == 'G' && d[1] == 'I' && d[2] == 'F')
            {
                return new Bitmap(d[6] | d[7] << 8, d[8] | d[9] << 8);
            }
            if (length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < length)
                {
                    if (d[i] != 0xFF)
                    {
                        return null;
                    }
                    int marker = d[i + 1];
                    if (marker == 0xFF)
                    {
                        i++;
                        continue;
                    }
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        return new Bitmap(BigEndian(d, i + 7, 2), BigEndian(d, i + 5, 2));
                    }
                    if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD8))
                    {
                        i += 2;
                        continue;
                    }
                    i += 2 + BigEndian(d, i + 2, 2);
                }
            }
            return null;
        }

        static int BigEndian(ArraySegment<byte> data, int index, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
            {
                value = value << 8 | data[index + i];
            }
            return value;
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract partial class Drawable : Java.Lang.Object
    {
        public virtual int IntrinsicWidth
        {
            get { return -1; }
        }

        public virtual int IntrinsicHeight
        {
            get { return -1; }
        }

        /// <summary>Stand-in only: where the drawable came from (a URI or "@drawable/name").</summary>
        public string Source { get; set; }
    }

    public partial class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Resources res, Bitmap bitmap)
        {
            // The resources argument is ignored, so the intrinsic size is the bitmap's own pixel
            // size; Android takes a target density from the resources and scales the intrinsic
            // size by it.
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; private set; }

        public override int IntrinsicWidth
        {
            get { return Bitmap?.Width ?? -1; }
        }

        public override int IntrinsicHeight
        {
            get { return Bitmap?.Height ?? -1; }
        }
    }

    /// <summary>Stand-in only: the drawable got from a resource id (the placeholder files carry no image); keeps the resource name.</summary>
    public partial class ResourceDrawable : Drawable
    {
        public ResourceDrawable(int resId)
        {
            Source = "@drawable/" + (Android.Runtime.ResourceTable.GetName(resId) ?? resId.ToString());
        }
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    public abstract partial class Shape : Java.Lang.Object
    {
    }
}
