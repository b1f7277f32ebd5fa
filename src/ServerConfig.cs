/// <summary>
/// Builds the client's server addresses by joining one base address with fixed paths for the
/// connection script and the JSON data files, and supplies the security key. The base comes from
/// the GAME_SERVER_URL environment variable when it is set and from the production constant
/// otherwise. Every address property reads the base again on each access, so nothing is cached.
/// </summary>
public static class ServerConfig
{
    #region Server address definition

    /// <summary>
    /// Numbered from 1, so default(ServerType), which is 0, matches none of the named values.
    /// </summary>
    public enum ServerType
    {
        DEVELOP_SERVER = 1,
        TEST_SERVER = 2,
        PRODUCTION_SERVER = 3,
        LOCAL_SERVER = 4,
        GAME_FACTORY_SERVER = 5,
    }

    public const ServerType serverType = ServerType.PRODUCTION_SERVER;

    private const string SERVER_PROD_URL_BASE = "http://prod.example/";
    private const string SERVER_TEST_URL_BASE = "http://203.0.113.10/";
    private const string SERVER_DEV_URL_BASE = "http://dev.example/";
    private const string SERVER_LOCAL_URL_BASE = "http://clan_game/";
    private const string SERVER_GAME_FACTORY_URL_BASE = "http://203.0.113.20/";

    private const string SERVER_PROD_SECURITY_KEY = "YOUR_SECURITY_KEY";
    private const string SERVER_TEST_SECURITY_KEY = "YOUR_SECURITY_KEY";
    private const string SERVER_DEV_SECURITY_KEY = "YOUR_SECURITY_KEY";
    private const string SERVER_LOCAL_SECURITY_KEY = "YOUR_SECURITY_KEY";
    private const string SERVER_GAME_FACTORY_SECURITY_KEY = "YOUR_SECURITY_KEY";

    /// <summary>
    /// These paths are relative to the base address; each is read through the matching public
    /// property below.
    /// </summary>
    private const string SERVER_POSTFIX_CONNECT = "index.php";
    private const string SERVER_POSTFIX_STATIC = "bin/static.json";
    private const string SERVER_POSTFIX_SOUNDS = "bin/sounds.json";
    private const string SERVER_POSTFIX_TUTORIAL_LTR = "bin/tutorial.json";
    private const string SERVER_POSTFIX_TUTORIAL_RTL = "bin/tutorialRTL.json";
    private const string SERVER_POSTFIX_BUNDLES_CONFIG = "bin/bundles.json";
    private const string SERVER_POSTFIX_SINGLEPLAYER = "bin/singleplayer.json";

    // The environment variable GAME_SERVER_URL, when set, points the client at another server.
    private static string SERVER_URL_BASE
    {
        // The value is joined to the paths as it stands, and the paths have no leading slash, so a
        // custom base must end with a slash as the constants do.
        get { return System.Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? SERVER_PROD_URL_BASE; }
    }

    public static string connectionAddress
    {
        get { return SERVER_URL_BASE + SERVER_POSTFIX_CONNECT; }
    }

    public static string securityKey
    {
        // Returns the production key constant whichever base address is in use.
        get { return SERVER_PROD_SECURITY_KEY; }
    }

    public static string staticAddress
    {
        get { return SERVER_URL_BASE + SERVER_POSTFIX_STATIC; }
    }

    public static string soundsAddress
    {
        get { return SERVER_URL_BASE + SERVER_POSTFIX_SOUNDS; }
    }

    public static string tutorialLTRAddress
    {
        get { return SERVER_URL_BASE + SERVER_POSTFIX_TUTORIAL_LTR; }
    }

    public static string tutorialRTLAddress
    {
        get { return SERVER_URL_BASE + SERVER_POSTFIX_TUTORIAL_RTL; }
    }

    public static string singleplayerAddress
    {
        get { return SERVER_URL_BASE + SERVER_POSTFIX_SINGLEPLAYER; }
    }

    public static string bundlesConfigAddress
    {
        get { return SERVER_URL_BASE + SERVER_POSTFIX_BUNDLES_CONFIG; }
    }

    #endregion
}
