/*
 * Holds one tree node with an id, a name, its child nodes, and id and name path strings.
 */
using System.Web;

namespace PelmeRa.Web.Classes
{
    public class IViewTreeNode
    {
        public IViewTreeNode()
        {
            IdPath = "";
            NamePath = "";
        }

        public string Id { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// The constructor leaves this null, so code must create the list before adding children.
        /// </summary>
        public System.Collections.Generic.List<IViewTreeNode> children { get; set; }

        public string IdPath { get; set; }
        public string NamePath { get; set; }
    }
}
