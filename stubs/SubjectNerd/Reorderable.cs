// Stand-in for SubjectNerd's Reorderable Inspector plug-in (not on this machine): the editor-only
// [Reorderable] list attribute, which has no effect at run time.
using System;

namespace SubjectNerd.Utilities
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ReorderableAttribute : Attribute { }
}
