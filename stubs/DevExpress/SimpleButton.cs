// Stand-in for the outside DevExpress library (DevExpress.XtraEditors.SimpleButton), which cannot
// be had here. A plain Button with only the members that 005 calls: ImageOptions sets the button's
// image and where it stands to the text, Appearance its font, ToolTip (a resource key) its tip.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Svg;

namespace DevExpress.XtraEditors
{
    public enum ImageLocation
    {
        Default,
        TopCenter,
        MiddleLeft,
        MiddleCenter
    }

    public enum ImageAlignToText
    {
        None,
        LeftCenter,
        RightCenter,
        TopCenter
    }

    public class SimpleButton : Button
    {
        private System.Windows.Forms.ToolTip m_toolTip;

        public SimpleButton()
        {
            Appearance = new AppearanceObject(this);
            ImageOptions = new SimpleButtonImageOptions(this);
        }

        public AppearanceObject Appearance { get; }

        public SimpleButtonImageOptions ImageOptions { get; }

        public string ToolTip
        {
            get { return m_toolTip?.GetToolTip(this); }
            set
            {
                if (m_toolTip == null)
                    m_toolTip = new System.Windows.Forms.ToolTip();
                m_toolTip.SetToolTip(this, value);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_toolTip?.Dispose();
            base.Dispose(disposing);
        }
    }

    public class SimpleButtonImageOptions
    {
        private readonly Button m_owner;
        private ImageLocation m_location;
        private ImageAlignToText m_imageToTextAlignment;

        internal SimpleButtonImageOptions(Button owner)
        {
            m_owner = owner;
            Arrange();
        }

        public Image Image
        {
            get { return m_owner.Image; }
            set { m_owner.Image = value; }
        }

        /// <summary>Where the image stands in the button; ImageToTextAlignment, once set, wins.</summary>
        public ImageLocation Location
        {
            get { return m_location; }
            set { m_location = value; Arrange(); }
        }

        public ImageAlignToText ImageToTextAlignment
        {
            get { return m_imageToTextAlignment; }
            set { m_imageToTextAlignment = value; Arrange(); }
        }

        /// <summary>
        /// SvgImage and SvgImageSize are only stored and never reach the button, so nothing is
        /// drawn from them in this stub, unlike DevExpress, where a set SvgImage is shown on the
        /// button.
        /// </summary>
        public SvgImage SvgImage { get; set; }

        public Size SvgImageSize { get; set; }

        /// <summary>By default the image stands left of the text, both centred together.</summary>
        private void Arrange()
        {
            TextImageRelation relation = TextImageRelation.ImageBeforeText;
            ContentAlignment imageAlign = ContentAlignment.MiddleCenter;

            if (m_imageToTextAlignment == ImageAlignToText.RightCenter)
                relation = TextImageRelation.TextBeforeImage;
            else if (m_imageToTextAlignment == ImageAlignToText.TopCenter)
                relation = TextImageRelation.ImageAboveText;
            else if (m_imageToTextAlignment == ImageAlignToText.None)
            {
                if (m_location == ImageLocation.TopCenter)
                    relation = TextImageRelation.ImageAboveText;
                else if (m_location == ImageLocation.MiddleLeft)
                    imageAlign = ContentAlignment.MiddleLeft;
                else if (m_location == ImageLocation.MiddleCenter)
                    relation = TextImageRelation.Overlay;
            }

            m_owner.TextImageRelation = relation;
            m_owner.ImageAlign = imageAlign;
            m_owner.TextAlign = ContentAlignment.MiddleCenter;
        }
    }
}
