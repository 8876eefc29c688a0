using System;
using System.Collections.Generic;

namespace Calsavex.Video.Core.Template
{
    /// <summary>
    /// A named layout of a video view: the areas the screen is divided into, one stream each.
    /// The server keeps the templates in XML and sends them to the clients.
    /// </summary>
    [Serializable]
    public class VideoDivisionTemplate
    {
        public VideoDivisionTemplate()
        {
            Areas = new List<DivisionArea>();
        }

        public string Name { get; set; }

        public List<DivisionArea> Areas { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// One area of a layout, in fractions of the whole view (0 to 1).
    /// </summary>
    [Serializable]
    public class DivisionArea
    {
        public float Left { get; set; }
        public float Top { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
    }

    /// <summary>
    /// The regular grid layouts.
    /// </summary>
    public enum Division
    {
        _1_X_1 = 1,
        _2_X_2 = 2,
        _3_X_3 = 3,
        _4_X_4 = 4
    }

    public static class DivisionTemplateFactory
    {
        /// <summary>
        /// A grid of n by n equal areas with the given gap (a fraction of the view) between them.
        /// </summary>
        public static VideoDivisionTemplate CreateDivisionTemplate(Division division, float gap)
        {
            int n = (int)division;
            float size = (1f - gap * (n - 1)) / n;
            var template = new VideoDivisionTemplate { Name = n + "x" + n };
            for (int row = 0; row < n; row++)
            {
                for (int column = 0; column < n; column++)
                {
                    template.Areas.Add(new DivisionArea
                    {
                        Left = column * (size + gap),
                        Top = row * (size + gap),
                        Width = size,
                        Height = size
                    });
                }
            }
            return template;
        }
    }
}
