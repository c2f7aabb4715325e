using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace PELDEBEX.Library.WindowsAPI;

public static class CursorLib
{
    private const int MaxSize = 64;

    /// <summary>
    /// A cursor showing the control's image at the given scale, with the cursor drawn at the
    /// point where the control was grabbed, which is also the cursor's hot spot.
    /// </summary>
    public static Cursor DrawCursor(Cursor cursor, Point grabPoint, Control control, float scale)
    {
        // X servers take small cursors only, so the cursor shows the part of the scaled image
        // around the grab point, at most 64 pixels a side.
        int scaledWidth = Math.Max(1, (int)(control.Width * scale));
        int scaledHeight = Math.Max(1, (int)(control.Height * scale));
        var grab = new Point((int)(grabPoint.X * scale), (int)(grabPoint.Y * scale));
        var part = new Rectangle(0, 0, Math.Min(MaxSize, scaledWidth), Math.Min(MaxSize, scaledHeight));
        part.X = Math.Max(0, Math.Min(scaledWidth - part.Width, grab.X - part.Width / 2));
        part.Y = Math.Max(0, Math.Min(scaledHeight - part.Height, grab.Y - part.Height / 2));
        var hotSpot = new Point(Math.Min(part.Width - 1, grab.X - part.X), Math.Min(part.Height - 1, grab.Y - part.Y));

        using var image = new Bitmap(control.Width, control.Height);
        using var cursorImage = new Bitmap(part.Width, part.Height, PixelFormat.Format32bppArgb);
        control.DrawToBitmap(image, new Rectangle(Point.Empty, control.Size));
        using (Graphics g = Graphics.FromImage(cursorImage))
        {
            g.DrawImage(image, new Rectangle(-part.X, -part.Y, scaledWidth, scaledHeight));
            cursor.Draw(g, new Rectangle(hotSpot, cursor.Size));
        }

        return new Cursor(ToCursorFile(cursorImage, hotSpot));
    }

    /// <summary>Writes the image as a .cur file: one 32-bit device-independent bitmap and its mask.</summary>
    private static Stream ToCursorFile(Bitmap image, Point hotSpot)
    {
        int maskStride = (image.Width + 31) / 32 * 4;
        int imageSize = 40 + image.Width * image.Height * 4 + maskStride * image.Height;
        var stream = new MemoryStream();
        var writer = new BinaryWriter(stream);
        writer.Write((short)0);
        writer.Write((short)2);
        writer.Write((short)1);
        writer.Write((byte)image.Width);
        writer.Write((byte)image.Height);
        writer.Write((short)0);
        writer.Write((short)hotSpot.X);
        writer.Write((short)hotSpot.Y);
        writer.Write(imageSize);
        writer.Write(22);
        writer.Write(40);
        writer.Write(image.Width);
        writer.Write(image.Height * 2);
        writer.Write((short)1);
        writer.Write((short)32);
        writer.Write(new byte[24]);
        for (int y = image.Height - 1; y >= 0; y--)
        {
            for (int x = 0; x < image.Width; x++)
                writer.Write(image.GetPixel(x, y).ToArgb());
        }

        // The mask marks the transparent pixels.
        for (int y = image.Height - 1; y >= 0; y--)
        {
            var row = new byte[maskStride];
            for (int x = 0; x < image.Width; x++)
            {
                if (image.GetPixel(x, y).A < 128) row[x / 8] |= (byte)(0x80 >> (x % 8));
            }

            writer.Write(row);
        }

        stream.Position = 0;
        return stream;
    }
}
