/*
 * Bit flags: Automatic and Sample combine to 3, and None is 0.
 */
using System;

namespace EldeLio.Models.AdminObjects
{
    [Flags]
    public enum EUsageType
    {
        None = 0,
        Automatic = 1,
        Sample = 2
    }
}
