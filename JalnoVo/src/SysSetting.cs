namespace JalnoVo
{
    /// <summary>
    /// SysSetting
    /// </summary>
    public class SysSetting
    {
        #region -> 属性
        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Value
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Kept as a string flag beside Value; the entity does not enforce it, so callers decide
        /// whether a setting may be edited.
        /// </summary>
        public string ModifiableFlag { get; set; }
        /// <summary>
        /// Description
        /// </summary>
        public string Description { get; set; }
        #endregion
    }
}
