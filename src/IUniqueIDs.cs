/*
 * Exposes a vendor identifier and an advertiser identifier as strings.
 */
using UnityEngine;

public interface IUniqueIDs
{
    string VendorID { get; }
    string AdvertiserID { get; }
}
