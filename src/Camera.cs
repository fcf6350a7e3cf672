/*
 * Builds the 2D view matrix that keeps one world point at the screen center. Normally that point
 * is the position passed to Update; while a pan started by PlayCameraPan runs, it moves linearly
 * between two points over a set time. PlayCameraPan and Update share the pan fields, and Update
 * goes back to following the passed position once the pan's elapsed time reaches its duration.
 * View is rebuilt on every Update call.
 */
using System.Linq;
using Microsoft.Xna.Framework;
namespace Shooter
{
    /// <summary>
    /// Simple Camera class
    /// </summary>
    public class Camera
    {
        #region Fields

        Matrix mView;

        Vector2 mCameraPosition;
        /// <summary>
        /// The screen point, in pixels, where the followed target ends up; it is set from the
        /// constructor's two arguments.
        /// </summary>
        Vector2 mScreenCenter;

        #endregion

        #region Properties
        public Matrix View
        {
            get { return mView; }
            set { mView = value; }
        }

        public Vector2 CameraPosition
        {
            get { return mCameraPosition; }
            set {mCameraPosition = value;}
        }
        
        public Vector2 ScreenCenter
        {
            get { return mScreenCenter; }
            set { mScreenCenter = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Constructor of Camera
        /// </summary>
        public Camera(int centerWidth, int centerHeight)
        {
            mView = Matrix.Identity;
            mCameraPosition = Vector2.Zero;
            mScreenCenter = new Vector2(centerWidth, centerHeight);
        }

        bool mIsPlayingCameraPan;
        CameraPanData mCameraPan;
        /// <summary>
        /// Starts or restarts a pan at zero elapsed time. inTime is in seconds, because Update
        /// compares it with accumulated TotalSeconds.
        /// </summary>
        public void PlayCameraPan(Vector2 from, Vector2 to, float inTime)
        {
            mIsPlayingCameraPan = true;
            mCameraPan.From = from;
            mCameraPan.To = to;
            mCameraPan.Time = inTime;
            mCameraPan.Elapsed = 0f;
        }

        public void Update(GameTime delta, Vector2 playerPos)
        {
            if(mIsPlayingCameraPan)
            {
                mCameraPan.Elapsed += (float)delta.ElapsedGameTime.TotalSeconds;
                // Clamping elapsed time to the duration makes the last alpha exactly 1, so the pan
                // ends precisely on its target.
                if(mCameraPan.Elapsed >= mCameraPan.Time)
                {
                    mIsPlayingCameraPan = false;
                    mCameraPan.Elapsed = mCameraPan.Time;
                }
                // Example: ScreenCenter (400, 240) and an interpolated point (1000, 500) give
                // CameraPosition (-600, -260).
                CameraPosition = ScreenCenter - LerpCamera(mCameraPan.From, mCameraPan.To, mCameraPan.Elapsed / mCameraPan.Time);
                // The two translations add up to a translation by CameraPosition, which moves the
                // target point onto ScreenCenter.
                mView = Matrix.CreateTranslation(new Vector3(mCameraPosition - mScreenCenter, 0f)) * Matrix.CreateTranslation(new Vector3(mScreenCenter, 0f));
            }
            else
            {
                CameraPosition = ScreenCenter - playerPos;
                mView = Matrix.CreateTranslation(new Vector3(mCameraPosition - mScreenCenter, 0f)) * Matrix.CreateTranslation(new Vector3(mScreenCenter, 0f));
            }
        }

        private Vector2 LerpCamera(Vector2 from, Vector2 to, float alpha)
        {
            Vector2 interpolated = Vector2.Zero;          
            interpolated.X = MathHelper.Lerp(from.X, to.X, alpha);
            interpolated.Y = MathHelper.Lerp(from.Y, to.Y, alpha);
            return interpolated;
        }


        #endregion

    }
}
