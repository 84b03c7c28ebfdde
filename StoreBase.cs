using System;

/// <summary>
/// Base of the stores that keep collections of T0.
/// </summary>
internal abstract class StoreBase<T0>
{
}
