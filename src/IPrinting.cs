using System;

// The device's printing and camera roll.
public interface IPrinting
{
	void PrintImage(string imagePath);
	// The handler gets true once the image is in the camera roll.
	void SaveImage(string imagePath, Action<bool> completionHandler = null);
}
