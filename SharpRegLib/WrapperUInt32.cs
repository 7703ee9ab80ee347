/*
 * Wraps a uint in a class so every holder shares one value.
 */
using System;

namespace SharpRegLib
{
    public class WrapperUInt32
    {
        public UInt32 Val;
    }
}
