using System.Collections.Generic;

namespace FXToolRM.FX
{
    /// <summary>
    /// Time and value pairs, in the order the script gives them; the property grid edits them as a
    /// collection.
    /// </summary>
    public class FloatKeyframes : List<FloatKeyframe>
    {
    }

    public class FloatKeyframe
    {
        public float Time { get; set; }
        public float Value { get; set; }
    }

    public class VectorKeyframes : List<VectorKeyframe>
    {
    }

    public class VectorKeyframe
    {
        public float Time { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
    }
}
