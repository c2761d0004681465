// Stands in for GameSparks' global GameSparksSettings: the credential the SDK connects with.
public static class GameSparksSettings
{
    public static string Credential { get; set; }

    public static string ApiSecret { get; set; }
}
