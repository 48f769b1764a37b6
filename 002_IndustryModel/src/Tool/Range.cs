/*
 * A min/max interval with an optional integer step, used for random draws, clamping and rounding,
 * and saved to or loaded from XML attributes. The default range is 0 to 1 with no step.
 */
using System;
using System.Xml;

namespace IndustryModel.Tool
{
    [Serializable]
    public class Range
    {
        public float max;
        public float min;
        public int step;

        public Range()
        {
            min = 0;
            max = 1;
            step = 0;
        }

        public Range(float lowerLimit, float upperLimit)
        {
            this.min = lowerLimit;
            this.max = upperLimit;
            step = 0;
        }

        public Range(float lowerLimit, float upperLimit, int stepping)
        {
            this.min = lowerLimit;
            this.max = upperLimit;
            this.step = stepping;
        }

        public void LoadFromNode(XmlNode data)
        {
            // A null node leaves the current values; absent attributes fall back to the default 0
            // passed here.
            if (data != null)
            {
                min = XmlTools.tryGetAttributeFloat(data.Attributes["min"], 0, true);
                max = XmlTools.tryGetAttributeFloat(data.Attributes["max"], 0, true);
                step = XmlTools.tryGetAttributeInt(data.Attributes["step"], 0, true);
            }
        }

        public void Save(XmlWriter wr, string name)
        {
            wr.WriteStartElement(name);
            wr.WriteAttributeString("min", min.ToString(System.Globalization.CultureInfo.InvariantCulture));
            wr.WriteAttributeString("max", max.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // step is written only when nonzero, and reloading reads the missing attribute back as
            // 0.
            if (step != 0)
            {
                wr.WriteAttributeString("step", step.ToString());
            }
            wr.WriteEndElement();
        }

        public float Get()
        {
            // Equal or inverted bounds return min without drawing.
            if (min == max || min > max)
            {
                return min;
            }
            // Both bounds are truncated to int first, so a range of 2.7 to 5.2 draws from Next(2,
            // 6).
            return GlobalTools.RandGen.Next((int)min, (int)(max + 1));
        }

        public float GetFloat(float subdivs = 100f)
        {
            if (min == max || min > max)
            {
                return (float)min;
            }
            // Scales the bounds to integers by subdivs: 0.5 to 1.5 with subdivs 100 draws from
            // Next(50, 150) and divides the result by 100.
            return GlobalTools.RandGen.Next((int)(min * subdivs), (int)(max * subdivs)) / subdivs;

        }


        public float GetStepped()
        {
            if (step == 0 || min == max || min > max)
            {
                return GetFloat();
            }
            if (step == 1)
            {
                return Get();
            }
            // Example: with min 10, max 35 and step 10, floor(2.5) gives 2 steps, p comes from
            // Next(0, 3), and the result is 10, 20 or 30.
            var howmanysteps = (int)Math.Floor((max - min) / step);
            var p = GlobalTools.RandGen.Next(0, howmanysteps + 1);
            return min + p * step;
        }

        public float Clamp(float val)
        {
            return Math.Min(max, Math.Max(min, (float)val));
        }

        public float ClampStepped(float val)
        {
            if (step == 0)
            {
                return Clamp(val);
            }
            // Rounds to a step multiple, then clamps: with a range of 0..25 and step 10, 23 gives
            // 20, while 27 rounds to 30 and is clamped to 25.
            return Math.Min(max, Math.Max(min, (float)Math.Round(val / step) * step));
        }

        /// <summary>
        /// Math.Round rounds halves to even, so RoundStepped(25, 10) gives 20. step must not be 0
        /// here; the instance overload handles that case.
        /// </summary>
        public static float RoundStepped(float val, int step)
        {
            return (float)Math.Round(val / step) * step;
        }

        public float RoundStepped(float val)
        {
            if (step == 0)
            {
                return (float)Math.Round(val);
            }
            return RoundStepped(val, step);
        }

        public float Bandwidth
        {
            get
            {
                return max - min;
            }
        }

        public override string ToString()
        {
            return "(" + min + " - " + max + ")";
        }
    }
}
