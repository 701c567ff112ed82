/*
 * Serializable named constant: a string name paired with a float value.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public class Constants
    {
        public string name;
        public float value;
    }
}
