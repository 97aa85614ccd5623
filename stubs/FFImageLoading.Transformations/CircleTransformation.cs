// Stand-in for FFImageLoading.Transformations (CircleTransformation): tells the image renderer to
// crop the picture to a circle. Here it only marks that wish in a CachedImage's Transformations
// list; the cropping is the renderer's job.
namespace FFImageLoading.Transformations
{
    public class CircleTransformation
    {
    }
}
