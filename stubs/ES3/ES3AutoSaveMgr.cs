// Stand-in for Easy Save 3's ES3AutoSaveMgr: only the component type (nothing auto-saves).
public class ES3AutoSaveMgr : UnityEngine.MonoBehaviour
{
}
