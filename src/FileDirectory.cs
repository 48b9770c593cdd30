/*
 * Builds a clickable listing of one folder on disk and lets the user move up and down the folder
 * tree, passing a chosen file to PlayVideo. Each listing calls GetAllFilesUnderDirectory, which
 * refills fileIndexes, and then SetButtonNames, which reads them, so the two calls must stay
 * paired and in that order. Buttons are pooled between activeButtons and inactiveButtons, and the
 * content RectTransform is reset and regrown for each listing. Instance lets every button's click
 * handler call back into the browser.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FileDirectory : MonoBehaviour
{
	public static FileDirectory Instance { get; private set; }

	string currentDirectory;

	[SerializeField] string[] acceptedFileExtensions;
	[SerializeField] RectTransform fileButtonParent;
	[SerializeField] GameObject fileButtonPrefab;
	[SerializeField] Button goUpButton;
	[SerializeField] float xPos;
	[SerializeField] float startY;
	[SerializeField] float yIncrement;

	List<FileButton> activeButtons = new List<FileButton>();
	List<FileButton> inactiveButtons = new List<FileButton>();

	/// <summary>
	/// Positions in the array last returned by GetAllFilesUnderDirectory that hold files; every
	/// other position is a folder.
	/// </summary>
	List<int> fileIndexes = new List<int>();

	Vector2 fileButtonParentStartSize;

	void Awake()
	{
		Instance = this;

		// Width of the button parent and height of the RectTransform two levels above it, used as
		// the size each listing starts from.
		fileButtonParentStartSize = new Vector2(fileButtonParent.rect.width,
			fileButtonParent.parent.parent.GetComponent<RectTransform>().rect.height);

		currentDirectory = Path.GetDirectoryName(Path.GetDirectoryName(Application.dataPath));
		InitButtons();
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.R))
			GoUpInDirectory();
	}

	/// <summary>
	/// Folders come first, then files, so two folders and one matching file give [folder1, folder2,
	/// file] and fileIndexes becomes [2]. Extensions are compared with ==, so the leading dot and
	/// letter case must match what Path.GetExtension returns.
	/// </summary>
	string[] GetAllFilesUnderDirectory(string directory, string[] fileExtensions)
	{
		string[] files = Directory.GetFiles(directory);
		string[] directories = Directory.GetDirectories(directory);
		List<string> filesAndDirs = new List<string>();

		//Filter out hidden directories
		for (int i = 0; i < directories.Length; i++)
		{
			if (Path.GetFileName(directories[i])[0] != '.')
				filesAndDirs.Add(directories[i]);
		}

		fileIndexes.Clear();
		//Filter out files that don't match accepted file extensions
		for (int i = 0; i < files.Length; i++)
		{
			string filePath = files[i];

			for (int j = 0; j < fileExtensions.Length; j++)
			{
				if (fileExtensions[j] == Path.GetExtension(filePath))
				{
					fileIndexes.Add(filesAndDirs.Count);
					filesAndDirs.Add(filePath);
					break;
				}
			}
		}

		return filesAndDirs.ToArray();
	}

	/// <summary>
	/// Fills the listing entry by entry: rename the shown button at the same index, else revive the
	/// oldest hidden one, else instantiate a new one. Each entry's folder or file role comes from
	/// fileIndexes.
	/// </summary>
	void SetButtonNames(string[] files)
	{
		//set buttons scroll rect to the starting size
		fileButtonParent.sizeDelta = fileButtonParentStartSize;

		//an empty directory hides every button
		if (files.Length == 0)
		{
			for (int k = activeButtons.Count - 1; k >= 0; k--)
			{
				FileButton toUnactive = activeButtons[k];
				activeButtons.RemoveAt(k);
				inactiveButtons.Add(toUnactive);
				toUnactive._obj.SetActive(false);
			}
		}

		for (int j = 0; j < files.Length; j++)
		{
			//if we already have a button, update it's name and grow the content to reach it
			if (activeButtons.Count > j)
			{
				bool isDirectory = true;
				if (fileIndexes.Contains(j))
				{
					isDirectory = false;
					Debug.LogWarning("File Found! " + Path.GetFileName(files[j]));
				}

				activeButtons[j]._isDirectory = isDirectory;
				activeButtons[j].SetFileNames(files[j]);
				// Grows the content by one step when the button's |y| plus 100 exceeds the current
				// height; with a negative yIncrement the height rises by its size.
				if (Mathf.Abs(activeButtons[j]._rTrans.localPosition.y) + 100 > fileButtonParent.sizeDelta.y)
				{
					fileButtonParent.sizeDelta += new Vector2(0, -yIncrement);
				}
				// At the last entry, shown buttons beyond it are hidden and pooled, so a shorter
				// listing leaves no leftovers.
				if (j == files.Length - 1)
				{
					for (int k = activeButtons.Count - 1; k > j; k--)
					{
						FileButton toUnactive = activeButtons[k];
						activeButtons.RemoveAt(k);
						inactiveButtons.Add(toUnactive);
						toUnactive._obj.SetActive(false);
					}
				}
			}
			//reuse a button that was hidden earlier
			else if (inactiveButtons.Count > 0)
			{
				FileButton b = inactiveButtons[0];
				b._obj.SetActive(true);
				inactiveButtons.RemoveAt(0);
				activeButtons.Add(b);

				bool isDirectory = true;
				if (fileIndexes.Contains(j))
				{
					isDirectory = false;
					Debug.LogWarning("File Found! " + Path.GetFileName(files[j]));
				}

				b._isDirectory = isDirectory;
				b.SetFileNames(files[j]);
				SetButtonPosition(b);
			}
			//if we have no more buttons and we need more
			else
			{
				bool isDirectory = true;
				if (fileIndexes.Contains(j))
				{
					isDirectory = false;
				}
				FileButton newButton = new FileButton(files[j], fileButtonPrefab, isDirectory);
				activeButtons.Add(newButton);
				newButton._rTrans.SetParent(fileButtonParent);
				SetButtonPosition(newButton);
			}
		}
	}

	void SetButtonPosition(FileButton buttonToChange)
	{
		buttonToChange._rTrans.localPosition = Vector3.zero;
		buttonToChange._rTrans.localScale = Vector3.one;

		// Uses the active count after the button was added: with startY 0, yIncrement -30 and
		// three active buttons, y is -90.
		float yPos = startY + (yIncrement * activeButtons.Count);
		buttonToChange._rTrans.localPosition = new Vector3(xPos, yPos, buttonToChange._rTrans.localPosition.z);
		if (Mathf.Abs(yPos) + 100 > fileButtonParent.sizeDelta.y)
		{
			fileButtonParent.sizeDelta += new Vector2(0, -yIncrement);
		}
	}

	void InitButtons()
	{
		string[] files = GetAllFilesUnderDirectory(currentDirectory, acceptedFileExtensions);
		SetButtonNames(files);
	}

	/// <summary>
	/// Path.GetDirectoryName returns null at a root, which both stops this method there and
	/// disables the up button once the root is reached.
	/// </summary>
	public void GoUpInDirectory()
	{
		//already at the root, nothing to go up to
		if (Path.GetDirectoryName(currentDirectory) == null)
			return;

		//remove the directory we are currently in
		currentDirectory = Path.GetDirectoryName(currentDirectory);
		Debug.Log("Going up! " + currentDirectory);
		string[] files = GetAllFilesUnderDirectory(currentDirectory, acceptedFileExtensions);
		SetButtonNames(files);

		//if there are no more directories left to go up
		if (Path.GetDirectoryName(currentDirectory) == null)
		{
			goUpButton.interactable = false;
		}
	}

	public void GoDownInDirectory(string directoryName)
	{
		if (!goUpButton.interactable)
		{
			goUpButton.interactable = true;
		}

		currentDirectory = directoryName;
		Debug.Log("Going down! " + currentDirectory);
		string[] files = GetAllFilesUnderDirectory(currentDirectory, acceptedFileExtensions);
		SetButtonNames(files);
	}

	public void SelectFile(string filePath)
	{
		Debug.Log("Selecting file: " + filePath);
		PlayVideo.Instance.SendFilePathForLoading(filePath);
	}

	/// <summary>
	/// Wraps one instantiated button prefab with its label, transform and path; a click opens the
	/// folder or selects the file according to _isDirectory.
	/// </summary>
	class FileButton
	{
		public GameObject _obj;
		public Button _button;
		Text _text;
		public RectTransform _rTrans;
		public string Name { get; private set; }
		public string FilePath { get; private set; }
		public bool _isDirectory;

		public FileButton(string filePath, GameObject objectPrefab, bool isDirectory)
		{
			_obj = UnityEngine.Object.Instantiate(objectPrefab);
			_button = _obj.GetComponent<Button>();
			_rTrans = _obj.GetComponent<RectTransform>();
			_text = _obj.GetComponentInChildren<Text>();
			_isDirectory = isDirectory;

			if(_isDirectory)
			{
				_button.onClick.AddListener(() =>
				{
					FileDirectory.Instance.GoDownInDirectory(filePath);
				});
			}
			else
			{
				_button.onClick.AddListener(() =>
				{
					FileDirectory.Instance.SelectFile(filePath);
				});
			}

			SetFileNames(filePath);
		}

		public void SetFileNames(string filePath)
		{
			FilePath = filePath;
			Name = Path.GetFileName(filePath);
			_text.text = Name;

			// Clearing first keeps a reused button from also firing its earlier targets; the new
			// handlers read FilePath at click time, so they follow the latest path.
			_button.onClick.RemoveAllListeners();

			if(_isDirectory)
			{
				_button.onClick.AddListener(() =>
				{
					FileDirectory.Instance.GoDownInDirectory(FilePath);
				});
			}
			else
			{
				_button.onClick.AddListener(() =>
				{
					FileDirectory.Instance.SelectFile(FilePath);
				});
			}
		}
	}
}
