#pragma warning disable
#nullable enable

#pragma warning restore
#nullable restore
