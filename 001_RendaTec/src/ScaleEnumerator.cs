/*
 * Finds the IScale implementations in this assembly by reflection and creates one instance of
 * each. The instances are cached, so later lookups by Guid return the same plugin objects.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace RendaTec
{
    public static class ScaleEnumerator
    {
        private static List<IScale> mS_scales;

        /// <summary>
        /// Enumerate the classes which implement IScale interface in the assembly where ScaleEnumerator is declared.
        /// </summary>
        /// <returns>
        /// List of the classes which implement IScale interface. 
        /// </returns>
        public static List<IScale> Enumerate()
        {
            // Once the list is cached, callers get a copy of it, so changing that list does not
            // change the cache. The IScale objects inside the copy are still shared.
            if (mS_scales != null)
                return new List<IScale>(mS_scales);

            mS_scales = new List<IScale>();

            var type = typeof(IScale);

            var types = typeof(ScaleEnumerator).Assembly.GetTypes();
            foreach (var t in types)
            {
                if (t == type)
                    continue;
                if (t == typeof(Scale.IScaleSupportVariables))
                    continue;

                // Each type assignable to IScale is created with Activator.CreateInstance, which
                // needs a public parameterless constructor.
                if (type.IsAssignableFrom(t))
                {
                    mS_scales.Add(Activator.CreateInstance(t) as IScale);
                }
            }

            return mS_scales;
        }

        public static IScale GetScaleById(string guidString)
        {
            // Null or empty input gives null. A non-empty string that is not a Guid makes the Guid
            // constructor throw FormatException.
            if (string.IsNullOrEmpty(guidString))
                return null;

            return GetScaleById(new Guid(guidString));
        }

        public static IScale GetScaleById(Guid guid)
        {
            foreach (var scale in Enumerate())
            {
                if (scale.Id == guid)
                {
                    return scale;
                }
            }

            return null;
        }
    }
}
