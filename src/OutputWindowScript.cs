using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A scrolling text window: the newest line last, only the last m_MaxLines kept, each line with
/// the sound of its type.
/// </summary>
public class OutputWindowScript : MonoBehaviour
{
	public enum LineType
	{
		Standard,
		StandardNoSound,
		SpecialWithSound,
	}

	public static OutputWindowScript m_Instance = null;

	public TextMesh m_Text;
	public int m_MaxLines;
	public AudioClip m_StandardSound;
	public AudioClip m_SpecialSound;

	List<string> m_Lines;
	AudioSource m_AudioSource;

	void Awake()
	{
		m_Instance = this;
		m_Lines = new List<string>();
		m_AudioSource = GetComponent<AudioSource>();
	}

	public void AddNewLine(string sLine, LineType eType)
	{
		m_Lines.Add(sLine);
		while (m_Lines.Count > m_MaxLines)
		{
			m_Lines.RemoveAt(0);
		}
		m_Text.text = string.Join("\n", m_Lines.ToArray());

		if (eType == LineType.Standard)
		{
			m_AudioSource.PlayOneShot(m_StandardSound);
		}
		else if (eType == LineType.SpecialWithSound)
		{
			m_AudioSource.PlayOneShot(m_SpecialSound);
		}
	}
}
