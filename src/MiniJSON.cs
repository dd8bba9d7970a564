using System.Text.Json;

public static class MiniJSON {
    public static string Serialize(object obj) {
        return JsonSerializer.Serialize(obj);
    }
}
