using System;

/// <summary>
/// Save-layout metadata: on a class, the collection and array its saved records belong to; on a
/// field, whether it is saved (Ignore) and whether it may change after loading (MakeReadonly).
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Field)]
public class Save_SIAttribute : Attribute
{
    public string StructureStoruageClass { get; set; }
    public string StructureStorageArray { get; set; }
    public bool MakeReadonly { get; set; }
    public bool Ignore { get; set; }
}
