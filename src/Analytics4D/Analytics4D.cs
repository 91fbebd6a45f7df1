using System.Collections.Generic;
using System;
using Galdarix;
using UnityEngine;
namespace Analytics4D
{
	/// <summary>
	/// Sample reason.
	/// Specify whether the sample was taken based on a trigger or a set frequency. 
	/// Use this reason to help determine sample size when analyzing data sets. 
	/// Neither is inherintly better, and both forms of collection has their appropriate uses.
	/// </summary>
	public enum SampleReason
	{
		Trigger,
		Frequency
	}

	public struct PositionData
	{
		public Vector3 position; 
		public Vector3 rotation;
	}

	//Contract you must accept to be able to sample data
	public interface IData{ Dictionary<string, object> GetData(); }
	/// <summary>
	/// Generic so that each sampler fixes its own result type, for example PositionData.
	/// </summary>
	public interface ISampler<T>
	{
		T Sample();
	}

	//Contract you must accept to be capable of taking a comparison (delta data)
	public interface IComparer : IData 
	{
		/// <summary>
		/// The comparer receives its ReportChange callback here and sends its data through it.
		/// </summary>
		void RegisterAndBeginReporting(ReportChange reportChange);
		/// <summary>
		/// deltaTime is a float; the interface puts no unit or range on it.
		/// </summary>
		void Compare(float deltaTime);
		string model { get; }
	}

	public interface IAnalytics4D
	{
		void RegisterComparers(IComparer[] sensorComparers);
		void Begin4DCollection(string projectID, string contentID);
		void End4DCollection(string projectID,string contentID);
	}

	/// <summary>
	/// Callers that omit propertyName report under "4d_collection_sample".
	/// </summary>
	public delegate void ReportChange(Dictionary<string,object> data, 
									DateTime comparisonTime,
									string propertyName = "4d_collection_sample");
}
