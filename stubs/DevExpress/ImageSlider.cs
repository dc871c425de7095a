// Stand-in for the outside DevExpress library (DevExpress.XtraEditors.Controls.ImageSlider), which
// cannot be had here. A plain PictureBox that keeps a list of images and shows the current one,
// with only the members that 005 calls.
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Controls
{
    public class ImageSlider : PictureBox
    {
        private int m_currentImageIndex = -1;

        public ImageSlider()
        {
            Images = new SliderImageCollection(this);
            SizeMode = PictureBoxSizeMode.Zoom;
        }

        public SliderImageCollection Images { get; }

        public int CurrentImageIndex
        {
            get { return m_currentImageIndex; }
            set
            {
                m_currentImageIndex = value;
                Image = value >= 0 && value < Images.Count ? Images[value] : null;
            }
        }
    }

    public class SliderImageCollection : Collection<Image>
    {
        private readonly ImageSlider m_owner;

        internal SliderImageCollection(ImageSlider owner)
        {
            m_owner = owner;
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            m_owner.CurrentImageIndex = -1;
        }
    }
}
