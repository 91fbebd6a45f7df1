/*
 * Serializable settings for the AR subsystem. Create adds an ARManager component to the
 * application manager's GameObject and initializes it with the stored scanner data, content base
 * and target manager. Equals compares two such settings.
 */
using UnityEngine;
using Galdarix.App.AR;
using Targets;

[System.Serializable]
public class ARData : ManagerDataBase
{
    public ScannerData[] scannersData;
    public TargetManager targetManager;
    public string contentBase;
    public ARData() { }
    public ARData(ScannerData[] scannersData, TargetManager targetManager)
    {
        this.scannersData = scannersData;
        this.targetManager = targetManager;        
    }
    public override ConfigurationBase Create(ApplicationManager container) 
    {
        ARManager arManager = container.gameObject.AddComponent<ARManager>();
        AnalyticsReporter analyticsService = container.AnalyticsReporter;
        // The one AnalyticsReporter fills all five analytics parameters, and the application
        // manager's state-change registration method is passed as the callback hook.
        arManager.Init(scannersData, container.RegisterChangedApplicationState, analyticsService, analyticsService, analyticsService, analyticsService, analyticsService, contentBase, targetManager);
        return arManager;
    }

    public override bool Equals(object obj)
    {
        ARData other = obj as ARData;
        if ( other == null )
            return false;
        if( object.ReferenceEquals(this, other) )
            return true;
        
        // Check for scanners data
        if ( scannersData.Length != other.scannersData.Length )
            return false;
        for ( int i = 0; i < scannersData.Length; i++ )
        {
            if ( !scannersData[i].Equals( other.scannersData[i] ) )
                return false;
        }

        if ( !targetManager.Equals(other.targetManager) )
            return false;
        return true;
    }
}
