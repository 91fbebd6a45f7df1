/*
 * Scanner settings holding a scan interval, -1 by default; Create returns null, and two instances
 * are equal when their intervals match.
 */
using UnityEngine;

public class QRData : ScannerData
{
	int scanInterval = -1;

	public QRData()
	{
		
	}
	
	public QRData(int scanInterval)
	{
		this.scanInterval = scanInterval;
	}
	
	public override ScannerBase Create(ARManager container)
	{
		return null;
	}

	public override bool Equals(object obj)
	{
		QRData qrData = obj as QRData;
		if(qrData == null)
			return false;
		return scanInterval == qrData.scanInterval;
	}
}
