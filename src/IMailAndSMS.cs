using System.Collections;
using UnityEngine;

// The device's mail and message composers.
public interface IMailAndSMS
{
	bool IsEmailAvailable { get; }
	bool IsSMSAvailable { get; }
	void ShowMailComposer(string toAddress, string subject, string body, bool isHTML);
	// A coroutine, run on the given behaviour, that takes a screenshot and attaches it.
	IEnumerator ShowMailComposerWithScreenshot(MonoBehaviour mono, string toAddress, string subject, string body, bool isHTML);
	void ShowMailComposerWithAttachment(string filePathToAttachment, string attachmentMimeType, string attachmentFilename, string toAddress, string subject, string body, bool isHTML);
	void ShowSMSComposer(string body);
}
