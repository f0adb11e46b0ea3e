// Stand-in for SkiaSharp's MAUI canvas view (SkiaSharp.Views.Maui.Controls, not served here):
// InvalidateSurface draws for real into a raster surface, raises PaintSurface and keeps the picture.
namespace SkiaSharp.Views.Maui
{
    public class SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info) : EventArgs
    {
        public SKSurface Surface { get; } = surface;
        public SKImageInfo Info { get; } = info;
    }
}

namespace SkiaSharp.Views.Maui.Controls
{
    using Microsoft.Maui.Controls;

    public class SKCanvasView : View
    {
        public event EventHandler<SkiaSharp.Views.Maui.SKPaintSurfaceEventArgs>? PaintSurface;

        /// <summary>The last picture drawn, for the phone to save.</summary>
        public SKImage? Snapshot { get; private set; }

        /// <summary>Raised after each redraw.</summary>
        public event EventHandler? Drawn;

        public void InvalidateSurface()
        {
            int w = (int)(Width > 0 ? Width : WidthRequest > 0 ? WidthRequest : 400);
            int h = (int)(Height > 0 ? Height : HeightRequest > 0 ? HeightRequest : 600);
            var info = new SKImageInfo(w, h);
            using var surface = SKSurface.Create(info);
            surface.Canvas.Clear(SKColors.White);
            PaintSurface?.Invoke(this, new SkiaSharp.Views.Maui.SKPaintSurfaceEventArgs(surface, info));
            Snapshot = surface.Snapshot();
            Drawn?.Invoke(this, EventArgs.Empty);
        }
    }
}
