using System;

/// <summary>
/// Base of the stores that keep collections of T.
/// </summary>
internal abstract class StoreBase<T>
{
}
