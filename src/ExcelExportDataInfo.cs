/*
 * Asset data that maps string ids to an Excel source file and to lists of generated editor
 * scripts, C# scripts and ScriptableObject assets. It also holds an enum Excel file, an enum C#
 * output file and default output folders.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ExcelExportDataInfoDictionary.asset", menuName = "ExcelToScriptObejct/ExcelExportDataInfoDictionary")]
public class ExcelExportDataInfo : ScriptableObject
{
    public Object importEnumExcelFile;
    public Object exportEnumCsharpFile;

    [SerializeField]
    [RotaryHeart.Lib.SerializableDictionary.DrawKeyAsProperty]
    public Id_ExcelExportData dictionary;

    public string defaultEditorFilePath = "Assets/Data/ExportScript/Editor/";
    public string defaultCsharpFilePath = "Assets/Data/Script/";

    /// <summary>
    /// Concrete non-generic subclass so Unity can serialize the dictionary field.
    /// </summary>
    [System.Serializable]
    public class Id_ExcelExportData : RotaryHeart.Lib.SerializableDictionary.SerializableDictionaryBase<string, ExcelExportData>{}
}

[System.Serializable]
public class ExcelExportData
{
    public Object importExcelFile;

    public System.Collections.Generic.List<Object> exportEditorFileList;
    public System.Collections.Generic.List<Object> exportCsharpFileList;
    public System.Collections.Generic.List<Object> exportScriptObjectFileList;
}
