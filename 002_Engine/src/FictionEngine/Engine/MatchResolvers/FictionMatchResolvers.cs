/*
 * Turns parsed markup parameters into display text. One resolver returns a coded word's value, and
 * the other returns a counter's value as a string.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

using Helper.Serialization;
using FictionEngine.Engine;
using FictionEngine.Engine.MatchResolvers;

namespace FictionEngine.Engine.MatchResolvers
{
	/// <summary>
	/// Coded words match resolver
	/// </summary>
	public class CodedWordResolver : FictionMatchResolver
	{
		private string m_hex = "";
		private bool m_toUpper = false;
		private bool m_overrideColor = false;
		
		public CodedWordResolver()
		{
			m_type = Animator.StringToHash("coded");
			// The settings are read once here, so later setting changes do not affect an existing
			// resolver.
			m_hex = ColorUtility.ToHtmlStringRGB(((SerializableColor)EngineSettings.instance.fields["Coded Words Color"]).color);
			m_toUpper = (bool)EngineSettings.instance.fields["Coded Words To Upper"];
			m_overrideColor = (bool)EngineSettings.instance.fields["Coded Words Custom Color"];
		}
		
		public override string Resolve(string[] parameters)
		{
			// The key is at index 2, so parameters needs at least three entries.
			string word = CodedWords.instance.GetWordValue(parameters[2]);
			if (m_toUpper) word = word.ToUpper();
			// Uppercasing happens before wrapping, so the tag stays intact. For example, "zor"
			// with hex "FF0000" becomes "<color=#FF0000>ZOR</color>".
			if (m_overrideColor) word = string.Format("<color=#{0}>{1}</color>", m_hex, word);
			
			return word;
		}
	}
	
	/// <summary>
	/// Counter match resolver
	/// </summary>
	public class CounterResolver : FictionMatchResolver
	{
		public CounterResolver() {
			m_type = Animator.StringToHash("counter");
		}
		
		public override string Resolve(string[] parameters) {
			// The counter is looked up by the same string hash that Animator.StringToHash gives
			// its name.
			return Story.current.GetCounterValue(Animator.StringToHash(parameters[2])).ToString();
		}
	}
}
