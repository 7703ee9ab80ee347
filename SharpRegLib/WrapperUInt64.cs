/*
 * Wraps a ulong in a class so every holder shares one value.
 */
using System;

namespace SharpRegLib
{
    public class WrapperUInt64
    {
        public UInt64 Val;
    }
}
