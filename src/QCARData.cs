/*
 * Holds Vuforia scanner settings and turns them into a QCARScanner component. Create adds that
 * component to the ARManager's GameObject and passes it the stored paths and flags, along with the
 * manager's state-change and add-target callbacks. Equals compares two settings objects by value.
 */
using UnityEngine;
using Vuforia;
using System.Collections.Generic;

public class QCARData : ScannerData
{
	bool preload;
	bool downloadOnly;
	string datPath;
	string xmlPath;
    Dictionary<string, string> targetDataPaths;
	
	bool autoInit = true;
	
	/// <summary>
	/// Only the dictionary is created here, so Equals can read its count; the paths stay null.
	/// </summary>
	public QCARData() {
        targetDataPaths = new Dictionary<string, string>();
	}

    public QCARData(bool preload, string datPath, string xmlPath, Dictionary<string, string> targetDataPaths, bool downloadOnly = false, bool autoInit = true)
    {
        this.preload = preload;
        this.datPath = datPath;
        this.xmlPath = xmlPath;
        this.autoInit = autoInit;
        this.targetDataPaths = targetDataPaths;
        this.downloadOnly = downloadOnly;
    }
	
	public override ScannerBase Create(ARManager container) {
		QCARScanner qcar = container.gameObject.AddComponent<QCARScanner>();
		qcar.Init(preload, datPath, xmlPath, targetDataPaths, container.RegisterARStateChange, downloadOnly, container.AddTarget, autoInit);
		return qcar;
	}
	
	#region implemented abstract members of ScannerData
	public override bool Equals (object obj)
	{
		QCARData qcar = obj as QCARData;

		if(qcar == null)
			return false;

		// Equal counts, plus each key found in the other dictionary with the same non-null value,
		// mean the two maps hold the same entries.
		if (targetDataPaths.Keys.Count != qcar.targetDataPaths.Keys.Count)
			return false;

		foreach (string key in targetDataPaths.Keys)
		{
			string otherPath;
			if (!qcar.targetDataPaths.TryGetValue(key, out otherPath) || otherPath == null || targetDataPaths[key] != otherPath)
				return false;
		}

		// autoInit is not part of the comparison.
		return preload == qcar.preload
			&& datPath == qcar.datPath
			&& xmlPath == qcar.xmlPath
			&& downloadOnly == qcar.downloadOnly;
	}
	#endregion
}
