/*
 * Empty DictTable subclass carrying the DictTable attribute; declares no members of its own.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    [DictTable]
    public class Fresh18ScaleCodeFlag : DictTable
    {
    }
}
