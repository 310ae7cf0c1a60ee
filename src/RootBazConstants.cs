/*
 * Holds the fixed base addresses that other scripts prefix to request paths: the REST API, payment
 * pages, and Android and iOS asset bundles.
 */
using UnityEngine;

public class RootBazConstants : MonoBehaviour
{
    public const string baseurl = "https://staging.playzone.example/restapi/api/v1/";
    public const string paymenturl = "https://staging.playzone.example/payment/";
    public const string gamepackageandroidurl = "https://staging.playzone.example/assetbundle/android/android05/";
    public const string gamepackageiosurl = "https://staging.playzone.example/assetbundle/ios/ios02/";
}
