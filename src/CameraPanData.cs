using Microsoft.Xna.Framework;

namespace Shooter
{
    /// <summary>
    /// A camera pan from From to To (world pixels) over Time seconds, Elapsed seconds in.
    /// </summary>
    public struct CameraPanData
    {
        public Vector2 From;
        public Vector2 To;
        public float Time;
        public float Elapsed;
    }
}
