using System.Collections.Generic;
using System.Linq.Expressions;

public sealed class ObjectReferenceComparer : EqualityComparer<object>
{
    public override bool Equals(object x, object y)
    {
        // On object operands, == compares references and ignores Equals overrides.
        return x == y;
    }

    public override int GetHashCode(object obj)
    {
        if (obj == null)
            return 0;

        // The identity hash, to match Equals, which compares references.
        return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
    }
}
