/*
 * Serializable unit hospital price record that carries only its numeric id.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public class UnitHospitalPrice
    {
        public int id;
    }
}
