/*
 * Custom attribute holding one read-only POS access code, supplied at construction.
 */
using Alvono.Base.Base.Enums;
using System;

namespace Alvono.Base
{
    public class PosAccessAttribute : Attribute
    {
        public PosAccessAttribute(PosAccessCodeEnum code)
        {
            Code = code;
        }

        public PosAccessCodeEnum Code { get; }
    }
}
