/*
 * Writes one value of each primitive type through SecurePlayerPrefs and logs each value read back.
 * It then round-trips a demo object: the first manager saves it under "name", and a second manager
 * built afterwards loads it. The second manager is needed because Get returns only what was loaded
 * when the manager was constructed.
 */
using UnityEngine;

public class SecurePlayerPrefsDemo : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
        SecPlayerPrefs.SecurePlayerPrefs.SetFloat("float", 0.1f);
        SecPlayerPrefs.SecurePlayerPrefs.SetBool("bool", true);
        SecPlayerPrefs.SecurePlayerPrefs.SetInt("int", 100);
        SecPlayerPrefs.SecurePlayerPrefs.SetString("string", "amazing!");

        Debug.Log(SecPlayerPrefs.SecurePlayerPrefs.GetFloat("float"));
        Debug.Log(SecPlayerPrefs.SecurePlayerPrefs.GetBool("bool"));
        Debug.Log(SecPlayerPrefs.SecurePlayerPrefs.GetInt("int"));
        Debug.Log(SecPlayerPrefs.SecurePlayerPrefs.GetString("string"));

        SecureplayerPrefsDemoClass stats = new SecureplayerPrefsDemoClass();
        SecPlayerPrefs.SecureDataManager<SecureplayerPrefsDemoClass> manager = new SecPlayerPrefs.SecureDataManager<SecureplayerPrefsDemoClass>("name");
        stats.incremental = true;
        stats.playID = "tester";
        stats.type = 10;

        manager.Save(stats);

        SecPlayerPrefs.SecureDataManager<SecureplayerPrefsDemoClass> manager2 = new SecPlayerPrefs.SecureDataManager<SecureplayerPrefsDemoClass>("name");
        stats = manager2.Get();

        Debug.Log(stats.incremental);
        Debug.Log(stats.type);
        Debug.Log(stats.playID);
	}
}
