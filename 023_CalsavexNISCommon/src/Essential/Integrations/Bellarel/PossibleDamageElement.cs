using System;
using System.Collections.Generic;
using Bellarel.Enums;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// How a Bellarel trouble is shown: once when it comes, or as it comes and goes.
    /// </summary>
    public enum BellarelShowEnum
    {
        ON_OFF,
        Once
    }

    /// <summary>
    /// One diagnostic that a Bellarel device can report: the trouble, the kind of place it is
    /// reported for and, where it applies, the points (sensors, channels) it concerns. Points is
    /// null for a trouble of the whole device.
    /// </summary>
    [Serializable]
    public class PossibleDamageElement
    {
        public PossibleDamageElement(BellarelTrouble trouble, BellarelDescriptionEnum descriptionType)
        {
            Trouble = trouble;
            DescriptionType = descriptionType;
        }

        public PossibleDamageElement(BellarelTrouble trouble, BellarelDescriptionEnum descriptionType, int point)
            : this(trouble, descriptionType, new List<int> { point })
        {
        }

        public PossibleDamageElement(BellarelTrouble trouble, BellarelDescriptionEnum descriptionType, List<int> points)
            : this(trouble, descriptionType)
        {
            Points = points;
        }

        public PossibleDamageElement(BellarelTrouble trouble, BellarelDescriptionEnum descriptionType, BellarelShowEnum showMode)
            : this(trouble, descriptionType)
        {
            ShowMode = showMode;
        }

        public BellarelTrouble Trouble { get; private set; }

        public BellarelDescriptionEnum DescriptionType { get; private set; }

        public List<int> Points { get; private set; }

        public BellarelShowEnum ShowMode { get; private set; }
    }
}
