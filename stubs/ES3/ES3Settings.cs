// Stand-in for Easy Save 3's ES3Settings: which save file to use and whether and with what password it is encrypted.
public class ES3Settings
{
    public string path = "SaveFile.es3";
    public ES3.EncryptionType encryptionType = ES3.EncryptionType.None;
    public string encryptionPassword = "";

    public ES3Settings(ES3.EncryptionType encryptionType, string encryptionPassword)
    {
        this.encryptionType = encryptionType;
        this.encryptionPassword = encryptionPassword;
    }
}
