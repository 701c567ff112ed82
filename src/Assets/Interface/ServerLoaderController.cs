/*
 * Decides whether game static data comes from the copy bundled with the build or from a downloaded
 * StaticData.json in the persistent data folder, and returns the downloaded text when it wins.
 * GetStaticVersion compares the two version numbers and sets staticDest, which GetStaticText and
 * IsResorcesStatic then read, so it or one of the UpdateStaticFile overloads must run first. The
 * update methods write a new file from a zip download or from raw text, switch staticDest to
 * FOLDER and return the file's text after StaticTextFix rewrites some JSON keys.
 */
using UnityEngine;
using System.IO;

/*Класс, отвечающий за работу с динамической статикой*/
public class ServerLoaderController : MonoBehaviour
{
    /*Enum c вариантами размещения динамической статики*/
    private enum StaticDest
    {
        NONE,
        RESOURCES,
        FOLDER
    }

    private const string staticName = "StaticData";
    /*Путь до статик файла Application.persistentDataPath + "/StaticData.json"*/
    private string PathToStatic => Application.persistentDataPath + "/" + staticName + ".json";
    /*Путь до архива со статик файлом Application.persistentDataPath + "/StaticData.zip"*/
    private string PathToStaticZip => Application.persistentDataPath + "/StaticData.zip";

    /// <summary>
    /// Starts as NONE, the default, in which GetStaticText returns an empty string.
    /// </summary>
    StaticDest staticDest;

    /*Сравнение версий статики*/
    public string GetStaticVersion() {
        LogController.Log("Static version find.", LogController.LogType.Warning);

        string dynamicVersion = File.Exists(PathToStatic) ? ParseVersion(File.ReadAllText(PathToStatic)) : "0";
        string resorcesVersion = ServerController.Instance.staticParser.staticFile.data.static_version.ToString();
        string version;
        // Both versions must parse as integers. Only a strictly newer download wins: downloaded 12
        // against bundled 10 selects FOLDER and returns "12", while 10 against 10 selects
        // RESOURCES and deletes the downloaded file.
        if (int.Parse(dynamicVersion) > int.Parse(resorcesVersion))
        {
            staticDest = StaticDest.FOLDER;
            version = dynamicVersion;
            LogController.Log("Used Server Static", LogController.LogType.Warning);
        }
        else
        {
            staticDest = StaticDest.RESOURCES;
            version = resorcesVersion;
            DeleteStaticFile();
            LogController.Log("Used Local Static", LogController.LogType.Warning);
        }


        LogController.Log("Static version is - ." + version, LogController.LogType.Warning);
        return version;
    }

    /*Получить скачанную статику, если она была обновлена ранее*/
    public string GetStaticText()
    {
        return staticDest == StaticDest.FOLDER? StaticTextFix(File.ReadAllText(PathToStatic)): string.Empty; 
    }

    public string StaticTextFix(string text)
    {
        // Renames each "class" key to "unit_class" and turns a false bonus, npc, receipt or city
        // value into an empty array.
        return text.Replace("\"class\"", "\"unit_class\"").
            Replace("\"bonus\":false", "\"bonus\":[]").
            Replace("\"npc\":false", "\"npc\":[]").
            Replace("\"receipt\":false", "\"receipt\":[]").
            Replace("\"city\":false", "\"city\":[]");
    }

    /*Удаление статик файла*/
    public void DeleteStaticFile()
    {
        if (File.Exists(PathToStatic))
        {
            File.Delete(PathToStatic);
        }
    }

    /*Обновление статика с WWW*/
    public string UpdateStaticFile(WWW request)
    {
        LogController.Log("Unzip Start:" + Time.realtimeSinceStartup, LogController.LogType.Warning);
        File.WriteAllBytes(PathToStaticZip, request.bytes);
        ZipUtil.Unzip(PathToStaticZip, Application.persistentDataPath);
        // The old file is removed first because File.Move throws when the destination already
        // exists; the archive must contain static.json.
        DeleteStaticFile();
        File.Move(Application.persistentDataPath + "/static.json", PathToStatic);
        File.Delete(PathToStaticZip);

        LogController.Log("Unzipped and Deleted:" + Time.realtimeSinceStartup, LogController.LogType.Warning);
        staticDest = StaticDest.FOLDER;
        return GetStaticText();
    }

    /*Обновление статика с TestServer*/
    public string UpdateStaticFile(string request)
    {
        LogController.Log("Unzip Start:" + Time.realtimeSinceStartup, LogController.LogType.Warning);
        // Plain text is saved as is, with no archive step.
        File.WriteAllText(PathToStatic, request);
        staticDest = StaticDest.FOLDER;
        return GetStaticText();
    }

    /*Спарсить данные о версии статик файла*/
    private string ParseVersion(string staticText) {
        // The text must be at least 25 characters long. The version is the first quoted value
        // after the first colon: for text starting {"static_version":"12", the colon is at 17,
        // from is 19 and to is 21, giving "12".
        string parseText = staticText.Substring(0, 25);
        int from = parseText.IndexOf('"', parseText.IndexOf(':') + 1) + 1;
        int to = parseText.IndexOf('"', from);
        return parseText.Substring(from, to - from);
    }

    public bool IsResorcesStatic()
    {
        return staticDest == StaticDest.RESOURCES;
    }
}
