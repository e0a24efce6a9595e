using System;
using System.Linq;
using System.Drawing;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows;

namespace SelviVex.CustomControls
{
    /// <summary>
    /// Shows a still image or a GIF. Frames advance only while the control is visible.
    /// </summary>
    public class ImageExtendControl : System.Windows.Controls.Image, IDisposable
    {

        bool _isAnimate;
        bool _isAnimating;
        System.Drawing.Bitmap m_Bitmap;
        System.Windows.Media.Imaging.BitmapSource bitmapSource;
        Stream fileStream;
        public ImageExtendControl()
        {

            this.Loaded += OnLoaded;
            this.Unloaded += UnloadHandler;
            this.IsVisibleChanged += ImageIsVisibleChanged;
        }


        /// <summary>
        /// 表情类型
        /// </summary>
        public uint ImageExtendType { get; set; }

        /// <summary>
        /// 表情编码
        /// </summary>
        public string FaceCode { get; set; }
        /// <summary>
        /// 动图
        /// </summary>
        #region GifSource

        public static readonly DependencyProperty GifSourceProperty =
            DependencyProperty.Register("GifSource", typeof(string), typeof(ImageExtendControl),
          new UIPropertyMetadata(null, (s, e) =>
          {
              // A change of GifSource releases the previous bitmap and stream before loading.
              // LoadGifSource waits until the control is loaded.
              ImageExtendControl gif = s as ImageExtendControl;
              if (e.OldValue != null)
              {
                  gif.Dispose();
              }
              gif.LoadGifSource();
          }));

        public string GifSource
        {
            get { return (string)GetValue(GifSourceProperty); }
            set { SetValue(GifSourceProperty, value); }
        }

        #endregion
        /// <summary>
        /// GetHbitmap hands back a GDI handle the caller must delete. Without this call each frame
        /// would leak one.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr o);

        public System.Windows.Media.Imaging.BitmapSource ImageBitmapData
        {
            get
            {
                // Returns the frame most recently converted.
                return bitmapSource;
            }
        }

        private void AnimatedImageControl(string path)
        {
            FileInfo fi = new FileInfo(path);
            // A zero-length file is ignored. A missing file throws here, and CreateFromSourceString
            // raises OnFileLoadError for it.
            if (fi.Length < 1)
            {

                return;
            }

            // The stream stays open in fileStream because a GDI+ Bitmap needs its source stream
            // for as long as the bitmap lives. Dispose closes it.
            fileStream = System.IO.File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            CreateGifAnimation(new Bitmap(fileStream));
        }

        //IsVisibleChanged事件，控制图片动画的播放和停止
        void ImageIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Stopping while hidden keeps the animator from pushing frames that nobody sees.
            if (this.IsVisible)
            {
                StartAnimate();
            }
            else
            {
                StopAnimate();
            }
        }

        void UnloadHandler(object sender, object e)
        {
            // Runs once per load: the next Loaded arms it again along with reloading GifSource.
            this.Unloaded -= UnloadHandler;
            this.Dispose();
        }

        #region AnimatedImageControl - Resources stream
        /// <summary>
        /// Load an animated image icon by getting the stream from the Application resource manager.
        /// </summary>
        /// <param name="imageStream">Stream to create the icon with.</param>
        private void AnimatedImageControl(System.Windows.Resources.StreamResourceInfo imageStream)
        {
            if (null == imageStream || null == imageStream.Stream)
                return;
            CreateGifAnimation(new Bitmap(imageStream.Stream));
        }
        #endregion

        /// <summary>
        /// Create an animated gif from the System.Drawing.Image object.
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        bool CreateGifAnimation(Bitmap bitmap)
        {
            // Non-animated images are copied once and their bitmap released. Animated ones keep
            // m_Bitmap for the animator.
            if (System.Drawing.ImageAnimator.CanAnimate(bitmap))
            {
                _isAnimate = true;
            }
            // Get the width and height from the image.
            bitmapSource = GetBitmapSource(bitmap);
            Source = bitmapSource;

            if (_isAnimate)
            {
                m_Bitmap = bitmap;
                if (this.IsVisible)
                {
                    StartAnimate();
                }
            }
            else
            {
                bitmap.Dispose();
                bitmap = null;
            }
            return _isAnimate;
        }

        /// <summary>
        /// Create an animated gif 
        /// </summary>
        /// <param name="source"></param>
        void CreateFromSourceString(string source)
        {
            // Pack URIs load from application content or resources. Other relative URIs are
            // ignored and only absolute ones are read as files.
            Uri uri = null;
            try
            {
                uri = new Uri(source, System.UriKind.RelativeOrAbsolute);

                if (source.StartsWith("pack://application"))
                {
                    AnimatedImageControl(GetGifStreamFromPack(uri));
                }
                else
                {
                    if (uri.IsAbsoluteUri)
                    {
                        AnimatedImageControl(source);
                    }
                }
            }
            catch (Exception ex) when (ex is ArgumentException || ex is FileNotFoundException)
            {
                // Invalid URI, or a missing file or pack resource
                RoutedEventArgs args = new RoutedEventArgs(OnFileLoadErrorEvent, this);
                // Raised for an ArgumentException, such as new Bitmap on data GDI+ cannot read, and
                // for a file or pack resource that is not there.
                this.RaiseEvent(args);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Retrieves the Gif stream from a pack URI.
        /// </summary>
        /// <param name="uri">Pack URI to the content.</param>
        /// <returns>A System.Resource.StreamResourceInfo</returns>
        System.Windows.Resources.StreamResourceInfo GetGifStreamFromPack(Uri uri)
        {
            // Content is tried before embedded resources. Any failure, including a lookup error,
            // comes out as FileNotFoundException carrying the original text.
            System.Windows.Resources.StreamResourceInfo streamResourceInfo = null;

            try
            {
                // Try getting a image content
                streamResourceInfo = System.Windows.Application.GetContentStream(uri);

                // Try getting a image resource if the content doesn't exist
                if (null == streamResourceInfo)
                    streamResourceInfo = System.Windows.Application.GetResourceStream(uri);

                // Resource was not found
                if (null == streamResourceInfo)
                    throw new FileNotFoundException("Resource not found#1#.", uri.ToString());
            }
            catch (Exception ex)
            {
                throw new FileNotFoundException("Resource not found#2#.", uri.ToString() + ex.ToString());
            }

            return streamResourceInfo;
        }

        /// <summary>
        /// 开始动画  
        /// </summary>
        public bool StartAnimate()
        {
            if (!_isAnimate)
            {
                return false;
            }
            // Prevents a second registration with ImageAnimator, which would deliver every frame
            // twice.
            if (_isAnimating)
            {
                return false;
            }
            System.Drawing.ImageAnimator.Animate(m_Bitmap, this.OnFrameChanged);
            _isAnimating = true;

            return true;
        }
        /// <summary>
        /// 停止动画  
        /// </summary>
        public bool StopAnimate()
        {
            if (!_isAnimate)
            {
                return false;
            }
            if (!_isAnimating)
            {
                return false;
            }
            // Returns true only when the animation state actually changed.
            if (m_Bitmap == null)
            {
                return false;
            }
            System.Drawing.ImageAnimator.StopAnimate(m_Bitmap, this.OnFrameChanged);
            _isAnimating = false;
            return true;
        }

        /// <summary>
        /// 动图全部丢弃 
        /// </summary>

        public void Dispose()
        {
            if (m_Bitmap != null)
            {
                // Stops the animator before the bitmap is disposed, since it keeps reading that
                // bitmap. The stream is closed after the bitmap for the same reason.
                StopAnimate();
                m_Bitmap.Dispose();
            }
            if (fileStream != null)
            {
                fileStream.Close();
                fileStream.Dispose();
                fileStream = null;
            }
            // A second Dispose does nothing because the fields are nulled. Source is not cleared,
            // so the last frame stays on screen.
            m_Bitmap = null;
            bitmapSource = null;
        }

        /// <summary>
        /// 文件网络路径  
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// 文件找不到事件  
        /// </summary>
        public event RoutedEventHandler OnFileLoadError
        {
            add { AddHandler(OnFileLoadErrorEvent, value); }
            remove { RemoveHandler(OnFileLoadErrorEvent, value); }
        }

        public static readonly RoutedEvent OnFileLoadErrorEvent
           = EventManager.RegisterRoutedEvent(
            "OnFileLoadError",
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(ImageExtendControl));

        /// <summary>
        /// 图片id  
        /// </summary>
        public string ImageId { get; set; }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= UnloadHandler;
            this.Unloaded += UnloadHandler;
            LoadGifSource();
        }

        void LoadGifSource()
        {
            if (!this.IsLoaded)
            {
                return;
            }
            if (string.IsNullOrEmpty(GifSource))
            {
                return;
            }
            CreateFromSourceString(GifSource);
        }

        /// <summary>
        /// 捕获图片改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnFrameChanged(object sender, EventArgs e)
        {
            // Called on the animator's thread and may arrive after Dispose, hence the null check
            // before dispatching.
            if (m_Bitmap == null) { return; }
            // Get the next frame ready for rendering on the UI thread.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new OnFrameChangedDelegate(OnFrameChangedInMainThread));
        }

        int errorCount;
        private delegate void OnFrameChangedDelegate();

        /// <summary>
        /// 在主线程捕获图片改变事件
        /// </summary>
        void OnFrameChangedInMainThread()
        {

            // The same check again, because Dispose can run between dispatch and execution.
            if (m_Bitmap == null)
            {
                return;
            }
            try
            {
                // Induce Gif File a frame change 
                System.Drawing.ImageAnimator.UpdateFrames(m_Bitmap);

                if (bitmapSource != null)
                {
                    bitmapSource.Freeze();
                }
                // Convert the bitmap to a BitmapSource and set to the source for the control.
                bitmapSource = GetBitmapSource(m_Bitmap);
                this.Source = bitmapSource;

                // Force the control to redraw.
                this.InvalidateVisual();
            }
            catch (Exception)
            {
                // Frame errors are swallowed, so one bad frame does not stop the following ones.
                if (errorCount > 0)
                    return;
                else
                    errorCount++;
            }
        }

        /// <summary>
        /// 根据codebitmap获取图片  
        /// </summary>
        /// <param name="img"></param>
        /// <returns></returns>

        System.Windows.Media.Imaging.BitmapSource GetBitmapSource(System.Drawing.Bitmap img)
        {
            if (img == null)
                return null;

            IntPtr hBitmap = img.GetHbitmap();
            try
            {
                // This also overwrites the bitmapSource field, not just the return value.
                bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(hBitmap);
            }
            return bitmapSource;
        }

    }
}
