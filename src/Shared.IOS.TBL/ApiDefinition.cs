/*
 * Declares UInt32-backed menu priority and status enums and an internal int-backed touch event
 * enum, each value pinned explicitly to match the header named above it.
 */
using System;
using ObjCRuntime;

namespace Shared
{
    // BQMenuConfig.h
    public enum BQMenuPriority : uint /* UInt32 */
    {
        BelowContent = 0,
        OverContent = 1
    }
    // BQMenuConfig.h
    public enum BQMenuStatus : uint /* UInt32 */
    {
        Hide = 0,
        Moving = 1,
        Show = 2
    }
    // collection_item.h
    internal enum EventActions /* int */ {
        Down = 0,
        Move = 1,
        Up = 2,
        Cancel = 3
    }
}
