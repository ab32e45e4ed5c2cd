/*
 * Serializable record whose equality rests on seven of its fields, plus a ReturnMsg wrapper that
 * carries a list of these records with a code. Equals(object) checks the reference, then the exact
 * runtime type, and then hands off to the typed Equals. The typed Equals compares Id, Value,
 * Strategy, TriggerTime, PeakPeriod, Probability and DelRegTitle. Every other field, such as
 * CreateTime or FileName1, has no effect on equality.
 */
using System;
using System.Collections.Generic;

namespace JalnoVo
{
    [Serializable]
    public class CashAppModel
    {
        public string Id { get; set; }
        public string Value { get; set; }
        public string PlugName { get; set; }
        public string AutoUpdateName { get; set; }
        public string FileName1 { get; set; }
        public string FileName2 { get; set; }
        public string DeleteItem { get; set; }
        public int Match { get; set; }
        public string ConfigureName { get; set; }
        public string CopyRight { get; set; }
        public string ProductName { get; set; }
        public string Reasons { get; set; }
        public string WindowClassName { get; set; }
        public string WindowTitle { get; set; }
        public int Search { get; set; }
        public string Strategy { get; set; }
        public string Other { get; set; }
        public int TriggerTime { get; set; }
        public string PeakPeriod { get; set; }
        public int Probability { get; set; }
        public int XQExecuteFlag { get; set; }
        public int FromInstanceName { get; set; }
        public DateTime CreateTime { get; set; }
        public string DelRegTitle { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            // The class has no == overload, so this is a reference check that short-circuits
            // comparing an instance with itself.
            if (this == obj) return true;
            // Requires the exact same runtime type, so through this overload a subclass instance
            // never equals a base-class instance.
            if (this.GetType() != obj.GetType()) return false;
            return Equals(obj as CashAppModel);
        }

        public bool Equals(CashAppModel other)
        {
            if (other == null) return false;
            if (this == other) return true;

            // Compares strings with the static string.Equals, so a null Id, Value, Strategy,
            // PeakPeriod or DelRegTitle equals only another null.
            return string.Equals(Id, other.Id)
                && string.Equals(Value, other.Value)
                && string.Equals(Strategy, other.Strategy)
                && TriggerTime.Equals(other.TriggerTime)
                && string.Equals(PeakPeriod, other.PeakPeriod)
                && Probability.Equals(other.Probability)
                && string.Equals(DelRegTitle, other.DelRegTitle);
        }

        /// <summary>
        /// A constant hash keeps equal objects hashing equally whichever fields Equals compares,
        /// but every instance then lands in the same hash bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }
    }

    [Serializable]
    public class ReturnMsg
    {
        /// <summary>
        /// Data has no initializer, so it is null until set.
        /// </summary>
        public List<CashAppModel> Data;
        public string Code;
    }
}
