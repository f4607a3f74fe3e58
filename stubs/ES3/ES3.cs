// Stand-in for Easy Save 3's ES3 class: values saved by key as JSON in one save file (SaveFile.es3 in Application.persistentDataPath), AES-encrypted when the settings ask for it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization.Metadata;

public static class ES3
{
    public enum EncryptionType { None, AES }

    private const int IvSize = 16;
    private const int KeySize = 32;
    private const int Iterations = 10000;

    // Public fields only (not properties, statics or [NonSerialized] fields).
    private static readonly JsonSerializerOptions json = new JsonSerializerOptions
    {
        IncludeFields = true,
        TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } },
    };

    private static void FieldsOnly(JsonTypeInfo info)
    {
        if (info.Kind != JsonTypeInfoKind.Object) return;
        for (int i = info.Properties.Count - 1; i >= 0; i--)
        {
            ICustomAttributeProvider member = info.Properties[i].AttributeProvider;
            if (!(member is FieldInfo field) || field.IsDefined(typeof(NonSerializedAttribute), false)) info.Properties.RemoveAt(i);
        }
    }

    public static void Save<T>(string key, T value, ES3Settings settings)
    {
        JsonObject file = ReadFile(settings) ?? new JsonObject();
        // Each value is stored bare under its key, serialized with System.Text.Json. Easy Save 3
        // itself wraps each saved value with its type name (a "__type" and a "value" entry), so
        // files written here do not match its format.
        file[key] = JsonSerializer.SerializeToNode(value, json);
        WriteFile(file, settings);
    }

    public static T Load<T>(string key, ES3Settings settings)
    {
        JsonObject file = ReadFile(settings);
        if (file == null) throw new FileNotFoundException("File \"" + FilePath(settings) + "\" could not be found.");
        if (!file.TryGetPropertyValue(key, out JsonNode node)) throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"" + FilePath(settings) + "\".");
        return node == null ? default : node.Deserialize<T>(json);
    }

    public static bool KeyExists(string key, ES3Settings settings)
    {
        JsonObject file = ReadFile(settings);
        return file != null && file.ContainsKey(key);
    }

    private static string FilePath(ES3Settings settings) =>
        Path.Combine(UnityEngine.Application.persistentDataPath, settings.path);

    private static JsonObject ReadFile(ES3Settings settings)
    {
        string path = FilePath(settings);
        if (!File.Exists(path)) return null;
        byte[] bytes = File.ReadAllBytes(path);
        if (bytes.Length == 0) return null;
        try
        {
            if (settings.encryptionType == EncryptionType.AES) bytes = Decrypt(bytes, settings.encryptionPassword);
            if (JsonNode.Parse(bytes) is JsonObject file) return file;
        }
        catch (Exception e) when (e is CryptographicException || e is JsonException)
        {
            throw new FormatException("Save file \"" + path + "\" could not be read with these settings (wrong encryption or password?).", e);
        }
        throw new FormatException("Save file \"" + path + "\" is not an ES3 key-value file.");
    }

    private static void WriteFile(JsonObject file, ES3Settings settings)
    {
        string path = FilePath(settings);
        byte[] bytes = Encoding.UTF8.GetBytes(file.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
        if (settings.encryptionType == EncryptionType.AES) bytes = Encrypt(bytes, settings.encryptionPassword);
        string dir = Path.GetDirectoryName(Path.GetFullPath(path));
        Directory.CreateDirectory(dir);
        string temp = path + ".tmp";
        File.WriteAllBytes(temp, bytes);
        File.Move(temp, path, true);
    }

    // File layout when encrypted: a random 16-byte IV, then AES-256-CBC ciphertext; the key is PBKDF2-SHA256(password, salt = IV).
    private static byte[] Encrypt(byte[] plain, string password)
    {
        byte[] iv = RandomNumberGenerator.GetBytes(IvSize);
        using Aes aes = Aes.Create();
        aes.Key = DeriveKey(password, iv);
        byte[] cipher = aes.EncryptCbc(plain, iv);
        byte[] result = new byte[IvSize + cipher.Length];
        iv.CopyTo(result, 0);
        cipher.CopyTo(result, IvSize);
        return result;
    }

    private static byte[] Decrypt(byte[] data, string password)
    {
        if (data.Length < IvSize) throw new CryptographicException("Save file is too short to be encrypted.");
        byte[] iv = data.AsSpan(0, IvSize).ToArray();
        using Aes aes = Aes.Create();
        aes.Key = DeriveKey(password, iv);
        return aes.DecryptCbc(data.AsSpan(IvSize), iv);
    }

    private static byte[] DeriveKey(string password, byte[] salt) =>
        Rfc2898DeriveBytes.Pbkdf2(password ?? "", salt, Iterations, HashAlgorithmName.SHA256, KeySize);
}
