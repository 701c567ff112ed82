/*
 * Serializable unit boost record that carries only its numeric id.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public class UnitBoost
    {
        public int id;
    }
}
