/*
 * A serializable record whose public settable properties let XmlSerializer round-trip it; the
 * constructor sets empty defaults.
 */
using System;

[Serializable()]
public class SecureplayerPrefsDemoClass
{
    public SecureplayerPrefsDemoClass()
    {
        this.playID = string.Empty;
        this.type = 0;
        this.incremental = false;
    }

    public string playID { get; set; }
    public int type { get; set; }
    public bool incremental { get; set; }
}
