// Stand-in for the outside DevExpress library (DevExpress.Utils), which cannot be had here.
// Only the members that 005 calls: an appearance passes its font and fore colour on to the
// plain control that owns it, once the matching Use* option is on.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public class AppearanceObject
    {
        private readonly Control m_owner;
        private Font m_font;
        private Color m_foreColor;

        public AppearanceObject(Control owner)
        {
            m_owner = owner;
            Options = new AppearanceOptions(this);
        }

        public AppearanceOptions Options { get; }

        public Font Font
        {
            get { return m_font; }
            set { m_font = value; Apply(); }
        }

        public Color ForeColor
        {
            get { return m_foreColor; }
            set { m_foreColor = value; Apply(); }
        }

        internal void Apply()
        {
            if (Options.UseFont && m_font != null)
                m_owner.Font = m_font;
            if (Options.UseForeColor && !m_foreColor.IsEmpty)
                m_owner.ForeColor = m_foreColor;
        }
    }

    public class AppearanceOptions
    {
        private readonly AppearanceObject m_appearance;
        private bool m_useFont;
        private bool m_useForeColor;

        internal AppearanceOptions(AppearanceObject appearance)
        {
            m_appearance = appearance;
        }

        public bool UseFont
        {
            get { return m_useFont; }
            set { m_useFont = value; m_appearance.Apply(); }
        }

        public bool UseForeColor
        {
            get { return m_useForeColor; }
            set { m_useForeColor = value; m_appearance.Apply(); }
        }
    }
}
