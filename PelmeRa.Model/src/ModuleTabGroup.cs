/*
 * Plain data shapes for a menu tree. ModuleTabGroup is one flat entity row that holds the ids,
 * names and sort keys of a module, a tab and a function group. ModuleData, FuncGroup and Func nest
 * instead as module, then groups, then functions. None of these classes contains code that turns
 * flat rows into the tree.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// ModuleTabGroup carries no Table, JoinTables or Desc attributes, unlike the other entities in
    /// this model.
    /// </summary>
    public class ModuleTabGroup : Entity
    {
        public int ModuleId { get; set; }
        public string ModuleName { get; set; }
        public int ModuleSort { get; set; }

        public int TabId { get; set; }
        public string TabName { get; set; }
        public int TabSort { get; set; }

        public string FuncGroupId { get; set; }
        public string FuncGroupName { get; set; }
        public int FuncGroupSort { get; set; }
    }
    public class ModuleData
    {
        public int ModuleId { get; set; }
        public string ModuleName { get; set; }
        public string ModuleIcon { get; set; }
        public int ModuleSort { get; set; }
        public List<FuncGroup> FuncGroupList { get; set; }
    }

    public class FuncGroup
    {
        public string FuncGroupId { get; set; }
        public string FuncGroupName { get; set; }
        public int FuncGroupSort { get; set; }
        public List<Func> FuncList { get; set; }
    }
    public class Func
    {
        public string FuncId { get; set; }
        public string FuncName { get; set; }
        public string FuncGrant { get; set; }
        public string FuncCaption { get; set; }

        public int FuncSort { get; set; }
        public string FuncUrl { get; set; }
        public string PinYin { get; set; }
        public string RouterName { get; set; }

        public string GroupFlag { get; set; }
        /// <summary>
        /// ReportFuncList lets a Func hold further Func entries, so the tree can go one level
        /// deeper below a function.
        /// </summary>
        public List<Func> ReportFuncList { get; set; }
    }
}
