/*
 * Abstract data type tying ScannerBase configurations to ARManager through DataBase.
 */
using UnityEngine;

public abstract class ScannerData : DataBase<ScannerBase, ARManager>
{
}
