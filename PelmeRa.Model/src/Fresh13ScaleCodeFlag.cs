/*
 * Empty subclass of DictTable marked with the DictTable attribute; adds no members.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    [DictTable]
    public class Fresh13ScaleCodeFlag : DictTable
    {
    }
}
