/*
 * Plays a looping progress animation by showing one slice of a sprite sheet at a time in the image
 * named main. Becoming visible cuts the sheet into 24 vertically stacked frames and hooks OnUpdate
 * to WPF's per-frame rendering event. Each rendering tick then moves through the frames, and
 * becoming hidden unhooks the handler so the animation stops.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace QUALERIO
{
    public partial class CustomProgress : UserControl
    {
        /// <summary>
        /// Overwritten by each constructor call, so it refers to the most recently created
        /// instance.
        /// </summary>
        public static CustomProgress customProgress;
        private const int NumberOfFrames = 24;
        private int NumberOfColumns = 1;
        private int FrameWidth = 144;
        private int FrameHeight = 16;
        public static List<System.Windows.Controls.Image> Images = new List<System.Windows.Controls.Image>();
        /// <summary>
        /// Static, so all instances share one frame list, which is cleared and rebuilt whenever any
        /// instance becomes visible.
        /// </summary>
        public static List<CroppedBitmap> CroppedBitmaps = new List<CroppedBitmap>();
        public static readonly System.TimeSpan TimePerFrame = System.TimeSpan.FromSeconds(.05);

        private int currentFrame;
        private System.TimeSpan timeTillNextFrame;

        public CustomProgress()
        {
            InitializeComponent();
            customProgress = this;
        }

        private void OnUpdate(object sender, object e)
        {
            // Adds a fixed step instead of measured time: about 0.0417 s per callback passes the
            // 0.05 s threshold on the second call, so the frame changes every other Rendering
            // event.
            timeTillNextFrame += System.TimeSpan.FromSeconds(0.0416666679084301);
            if (timeTillNextFrame > TimePerFrame)
            {
                // Adding NumberOfFrames before the modulo keeps the index in 0..23, so frame 23
                // wraps back to 0.
                currentFrame = (currentFrame + 1 + NumberOfFrames) % NumberOfFrames;
                int column = currentFrame % NumberOfColumns;
                int row = currentFrame;


                main.Source = CroppedBitmaps[currentFrame];

                timeTillNextFrame = System.TimeSpan.Zero;
            }
        }

        private void HandleVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var isVisible = (bool)e.NewValue;
            if (isVisible)
            {
                BitmapImage atlasImageSource = null;
                atlasImageSource = getImage("ProgressSpriteSheet");
                // Frames sit in one column and integer division drops leftover rows, e.g. a
                // 390-pixel-tall sheet gives 16-pixel frames and leaves the bottom 6 rows unused.
                FrameHeight = atlasImageSource.PixelHeight / NumberOfFrames;
                FrameWidth = atlasImageSource.PixelWidth;

                CroppedBitmaps.Clear();
                for (int frameIndex = 0; frameIndex < NumberOfFrames; frameIndex++)
                {
                    System.Windows.Int32Rect rectangle = new System.Windows.Int32Rect(0, frameIndex * FrameHeight, FrameWidth, FrameHeight);
                    CroppedBitmap croppedbitmap = new CroppedBitmap(Helper.GetImageSource("ProgressSpriteSheet"), rectangle);
                    CroppedBitmaps.Add(croppedbitmap);
                }
                CompositionTarget.Rendering += OnUpdate;
            }
            else
            {
                CompositionTarget.Rendering -= OnUpdate;
            }
        }

        public static BitmapImage getImage(string ResourceName)
        {
            return Helper.SetBitmap(ResourceName);
        }
    }
}
