/*
 * Holds static in-app purchase settings: the product id strings offered for sale and the Android
 * public key exposed through a read-only property.
 */
using System.Collections.Generic;
using UnityEngine;


public class IAPBaseSettings
{
    /// <summary>
    /// Ids sit in groups of five, one per gem pack size, in the same order in every group. The list
    /// is one static list shared by all code, so anything that adds or removes items changes it for
    /// every reader.
    /// </summary>
    public static List<string> ProductsId = new List<string> {
        // PROD id
        "com.quaravel.eternalenemies.500gems",
        "com.quaravel.eternalenemies.1200gems",
        "com.quaravel.eternalenemies.2500gems",
        "com.quaravel.eternalenemies.6500gems",
        "com.quaravel.eternalenemies.14000gems",

        "com.quaravel.eternalenemies.test.500gems",
        "com.quaravel.eternalenemies.test.1200gems",
        "com.quaravel.eternalenemies.test.2500gems",
        "com.quaravel.eternalenemies.test.6500gems",
        "com.quaravel.eternalenemies.test.14000gems",

        // TEST id
        "com.replace.this.test.500gems",
        "com.replace.this.test.1200gems",
        "com.replace.this.test.2500gems",
        "com.replace.this.test.6500gems",
        "com.replace.this.test.14000gems",

        // CLAN id
        "com.cylaVik.ClanGame.500gems",
        "com.cylaVik.ClanGame.1200gems",
        "com.cylaVik.ClanGame.2500gems",
        "com.cylaVik.ClanGame.6500gems",
        "com.cylaVik.ClanGame.14000gems"};

    private static string AndrodPublicKeyProd = "YOUR_ANDROID_PROD_PUBLIC_KEY";
    private static string AndrodPublicKeyTest = "YOUR_ANDROID_TEST_PUBLIC_KEY";
    /// <summary>
    /// The getter returns the prod field; the test field is not read by it.
    /// </summary>
    public static string AndrodPublicKey { get { return AndrodPublicKeyProd; } }
}
