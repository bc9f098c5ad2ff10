/*
 * A storage model for an image: a required document id plus pixel size and DPI. Only the internal
 * constructor can set the size and DPI, so the public one leaves them at zero.
 */
using GrapeCity.Enterprise.Storage.Facade.Annotations;

namespace Belrovan.SharedResources.Plugin;

public class Image
{
    [Index(false), Required] public string DocumentId { get; set; }

    public int Width { get; private set; }

    public int Height { get; private set; }

    public double XDpi { get; private set; }

    public double YDpi { get; private set; }

    public Image()
    {
    }

    internal Image(int height, int width, double xDpi, double yDpi)
    {
        Height = height;
        Width = width;
        XDpi = xDpi;
        YDpi = yDpi;
    }
}
