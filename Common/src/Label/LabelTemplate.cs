using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Common.Label
{
    /// <summary>
    /// A label layout: its items are drawn in order, in printer dots from the top-left corner.
    /// </summary>
    public class LabelTemplate
    {
        public string Name { get; private set; }

        public List<LabelItem> Items { get; } = new List<LabelItem>();

        internal static LabelTemplate Load(XElement element)
        {
            LabelTemplate template = new LabelTemplate { Name = (string)element.Attribute("Name") };
            template.Items.AddRange(element.Elements().Select(LabelItem.Load));
            return template;
        }
    }
}
