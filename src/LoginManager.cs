/*
 * Prepares and opens the connection to the game server at startup. Awake keeps the network client
 * object inactive and the camera orbit disabled. Start loads the connection settings and then the
 * user settings from XML files, writes each back so defaults and fresh values persist, and starts
 * a coroutine. The coroutine applies the address, port and character name, activates the client,
 * and polls the connection state for a few seconds. It re-enables the camera orbit only once the
 * client reports Connected.
 */
using DarkRift.Client.Unity;
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoginManager : MonoSingleton<LoginManager>
{
    /// <summary>
    /// Both paths are appended to Application.dataPath. Outside the editor the files are looked up
    /// one folder above it, so a built player reads the Settings folder beside its data folder
    /// rather than inside it.
    /// </summary>
    private static string CONFIG_PATH = "/Settings/Config.xml";
    private static string USER_PATH = "/Settings/UserSettings.xml";
    /// <summary>
    /// Pool of candidate character names, used only when the user settings ask for a randomized
    /// name.
    /// </summary>
    private static string[] names = 
    {
        "Alas",
        "Alin",
        "Altariel",
        "Alwin",
        "Amin",
        "Aniert",
        "Annel",
        "Anon",
        "Arwel",
        "Atiedhen",
        "Bali",
        "Balug",
        "Beatry",
        "Bori",
        "Bretha",
        "Burga",
        "Celi",
        "Cyne",
        "Dorodir",
        "Duli",
        "Ealhswurg",
        "Earhorht",
        "Elelwer",
        "Elmin",
        "Enegnor",
        "Eoros",
        "Eran",
        "Fari",
        "Gauwalt",
        "Geatio",
        "Geda",
        "Geoffrey",
        "Gery",
        "Gimli",
        "Golfimb",
        "Goluk",
        "Goneli",
        "Gorga",
        "Gorkil",
        "Grinarv",
        "Gwali",
        "Hiladen",
        "Iklal",
        "Imith",
        "Imroten",
        "Irimroth",
        "Irindil",
        "Joyce",
        "Kari",
        "Khainarv",
        "Khali",
        "Kunan",
        "Ladrilye",
        "Laserie",
        "Luga",
        "Lugdush",
        "Lukil",
        "Lurtzog",
        "Lyne",
        "Marey",
        "Mauhagr",
        "Muzga",
        "Narder",
        "Nimlotie",
        "Oldod",
        "Orin",
        "Orkil",
        "Radbal",
        "Rishnakh",
        "Shuradb",
        "Snaga",
        "Sueta",
        "Sybenn",
        "Theli",
        "Thrinain",
        "Turi",
        "Ugdur",
        "Uzgag",
        "Ziri"
    };

    private ConfigSettings config;
    private UserSettings user;
    public string DisplayName;

    private void Awake()
    {
        // The client stays inactive until Login has copied the configured address and port onto it
        // and activated it.
        MonoSingleton<UnityClient>.Instance.gameObject.SetActive(false);
        CameraOrbit.Instance.enabled = false;
    }

    private void Start()
    {
        LoadConfiguration();
        LoadUserSettings();
        StartCoroutine("AttemptConnection");
    }

    private void LoadConfiguration()
    {
        var path = Application.dataPath + CONFIG_PATH;

        if(!Application.isEditor)
        {
            path = Application.dataPath + "/.." + CONFIG_PATH;
        }

        Debug.Log(path);

        XmlSerializer serializer = new XmlSerializer(typeof(ConfigSettings));
        // These defaults apply when no file exists. A file that is found replaces the whole
        // object, so any field it omits takes the type's own default rather than these initializer
        // values.
        config = new ConfigSettings() { Address = "127.0.0.1", Port = 4296 };

        // If the config file exists, load from it.
        if (File.Exists(path))
        {
            using (Stream stream = new FileStream(path, FileMode.Open))
            {
                config = (ConfigSettings)serializer.Deserialize(stream);
            }
        }

        // The file is always rewritten, so the first run creates it with the defaults. The
        // Settings folder must already exist, because FileMode.Create makes the file but not its
        // folder.
        SaveConfiguration();
    }

    private void SaveConfiguration()
    {
        var path = Application.dataPath + CONFIG_PATH;

        if(!Application.isEditor)
        {
            path = Application.dataPath + "/.." + CONFIG_PATH;
        }

        XmlSerializer serializer = new XmlSerializer(typeof(ConfigSettings));

        // Save the new config file.
        Stream stream = new FileStream(path, FileMode.Create);
        // The output is UTF-16 with four-space indentation. The writer is closed before the stream
        // so its buffered output is flushed first.
        XmlTextWriter writer = new XmlTextWriter(stream, System.Text.Encoding.Unicode);
        writer.Formatting = Formatting.Indented;
        writer.Indentation = 4;

        serializer.Serialize(writer, config);
        writer.Close();

        stream.Close();
    }

    private void LoadUserSettings()
    {
        var path = Application.dataPath + USER_PATH;

        if(!Application.isEditor)
        {
            path = Application.dataPath + "/.." + USER_PATH;
        }

        Debug.Log(path);

        XmlSerializer serializer = new XmlSerializer(typeof(UserSettings));
        user = new UserSettings();

        // If the config file exists, load from it.
        if (File.Exists(path))
        {
            using (Stream stream = new FileStream(path, FileMode.Open))
            {
                user = (UserSettings)serializer.Deserialize(stream);
            }
        }

        if(user.RandomizeName)
        {
            // When randomizing is on, this replaces the stored name on every start. Next's upper
            // bound is exclusive, so indices 0 to 78 cover all 79 entries.
            user.CharacterName = names[new System.Random().Next(0, names.Length)];
        }
        user.LastLogin = DateTime.Now.ToString();

        // Saving here persists the random name and the login time, so the file holds the same name
        // that Login will display.
        SaveUserSettings();
    }

    private void SaveUserSettings()
    {
        var path = Application.dataPath + USER_PATH;

        if(!Application.isEditor)
        {
            path = Application.dataPath + "/.." + USER_PATH;
        }

        XmlSerializer serializer = new XmlSerializer(typeof(UserSettings));

        // Save the new config file.
        Stream stream = new FileStream(path, FileMode.Create);
        XmlTextWriter writer = new XmlTextWriter(stream, System.Text.Encoding.Unicode);
        writer.Formatting = Formatting.Indented;
        writer.Indentation = 4;

        serializer.Serialize(writer, user);
        writer.Close();

        stream.Close();
    }

    /// <summary>
    /// Both settings objects must be loaded first, which Start ensures by loading them before
    /// starting the coroutine. IPAddress.Parse throws a FormatException for text that is not a
    /// literal IP address, such as a host name.
    /// </summary>
    private void Login()
    {
        // Set IP address and port to connect to.
        MonoSingleton<UnityClient>.Instance.Address = IPAddress.Parse(config.Address);
        MonoSingleton<UnityClient>.Instance.Port = config.Port;

        // Set user's displayed name.
        DisplayName = user.CharacterName;

        // Connect to server on start up.
        MonoSingleton<UnityClient>.Instance.gameObject.SetActive(true);
    }

    private void Logout()
    {
        // Disconnect from the server.
        MonoSingleton<UnityClient>.Instance.gameObject.SetActive(false);
        CameraOrbit.Instance.enabled = true;

        // Unload the game world scene.
        SceneManager.UnloadSceneAsync("World");
    }

    /// <summary>
    /// Started by name from Start, so renaming this method means changing that string too. With
    /// three attempts and a one-second delay, the state is checked at about 0, 1, 2 and 3 seconds.
    /// Each loop pass counts an attempt and waits, and the loop ends early once the client reports
    /// Connected.
    /// </summary>
    IEnumerator AttemptConnection()
    {
        int attempt = 0;
        int maxAttempts = 3;
        float attemptDelay = 1.0f;

        Login();
        Debug.Log("Connecting...");

        while(MonoSingleton<UnityClient>.Instance.ConnectionState != DarkRift.ConnectionState.Connected && attempt < maxAttempts)
        {
            attempt += 1;

            yield return new WaitForSeconds(attemptDelay);
        }

        // The state is checked again after the loop, because leaving it means either a connection
        // was made or the third wait finished.
        if(MonoSingleton<UnityClient>.Instance.ConnectionState == DarkRift.ConnectionState.Connected)
        {
            Debug.Log("Connected.");

            CameraOrbit.Instance.enabled = true;

            Debug.Log("Loading World...");
        }
        else
        {
            Debug.Log("Could not connect to server.");
        }
    }
}
