/*
 * Mutable value holding one scale reading with its unit, type, stability and a revision number. It
 * can be compared by value and cloned.
 */
using System;

namespace RendaTec
{
    public class WeightInfo : ICloneable
    {
        public decimal Weight { get; set; }
        public StableState StableState { get; set; }
        public WeightType WeightType { get; set; }
        public WeightUnit WeightUnit { get; set; }
        /// <summary>
        /// Clone copies this value but Equals ignores it, so readings that differ only in Revision
        /// compare equal.
        /// </summary>
        public ulong Revision { get; set; }

        public WeightInfo()
        {
            Weight = 0.0m;
            StableState = StableState.Unknown;
            WeightType = WeightType.Unknown;
            WeightUnit = WeightUnit.Unknown;
        }

        public WeightInfo(decimal weight)
        {
            Weight = weight;
            StableState = StableState.Unknown;
            WeightType = WeightType.Unknown;
            WeightUnit = WeightUnit.Unknown;
        }

        public WeightInfo(decimal weight, StableState isStable)
        {
            Weight = weight;
            StableState = isStable;
            WeightType = WeightType.Unknown;
            WeightUnit = WeightUnit.Unknown;
        }

        /// <summary>
        /// Returns a new instance with all five properties copied. Plugins hand out clones, so
        /// callers cannot change the reading the plugin has stored.
        /// </summary>
        public object Clone()
        {
            return new WeightInfo
            {
                Weight = Weight,
                StableState = StableState,
                WeightType = WeightType,
                WeightUnit = WeightUnit,
                Revision = Revision
            };
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // obj must be a WeightInfo; any other type makes this cast throw InvalidCastException.
            WeightInfo info = (WeightInfo)obj;

            return
                (Weight == info.Weight) &&
                (StableState == info.StableState) &&
                (WeightType == info.WeightType) &&
                (WeightUnit == info.WeightUnit);
        }

        public override string ToString()
        {
            return $"WeightInfo[{Weight}; {WeightUnit}; {StableState}; {WeightType}]";
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
