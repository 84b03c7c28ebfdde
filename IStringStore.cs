using System;

/// <summary>
/// A list of strings kept in a file.
/// </summary>
internal interface IStringStore
{
}
