/*
 * Builds a random nonsense word from 2 to 4 three-character slices of a fixed letter table,
 * sometimes putting a hyphen before the last slice. The result does not depend on the input word.
 */
using UnityEngine;
using System;
using UnityEngine.Scripting;

namespace FictionEngine.Engine.Generators
{
	/// <summary>
	/// Keeps the class from being stripped by Unity's code stripping.
	/// </summary>
	[Preserve]
	public class AlienWordsGenerator : ICodedWordsGenerator
	{
		/// <summary>
		/// Generate reads only offsets 0 to 297, so this table must be at least 300 characters
		/// long.
		/// </summary>
		private string m_random = "ActtisrifkomAlmnalkilgulAneldurmanAsalmtelsemAvoensumAzalcerzocBarraxamgalBarsulendelaBartardagrisBilkesgulrylBrourtalnalCamadkessavCormimnogtarCronbanlephinDanarbkilbonDanrishbanmasDuradbartroDurkurkilkarEladargamondElajacamkessEramrintarFedineholmasFedtalalaronFirmerbriltaGalsenxedanGamthfiramGanyinnogtelGloglikomwatGlohokomxGohtopguldurHolmurylvarHonkarjosenIlinemelsemIneyatarrutIsakcrontopIsfedalmjaJoraxborbKalbelnikbilKesasgessrylKessbanonenLanbrilkilantLeonunphiLexantrylLidtessdormanLorkombakkarLoruntrosnogMimalmyinholMimzalumkarMusjolbakNabmelvarmimNicerrishtopNikmerineiNogendthalNubsengallidNuzocantakOmonelvoOndmasoorifOnwatsavimOoasjumumOobinankamOrdArblidasphiOrdArbvalnogbinOrdKamtessmanadOrdNalzalwatgalOrdRinjumkammusOrdUngallorlanOrisjumphiOumglikarPhilanzeluPinookadarRessenmelssRinnalelagulRishhotatalaRishlidrinlanRishomgessrifRoncajumooRylsemnaldanRyltromyrbelSavzelakvoSelpinakniSemleslusbonSulyinnablanTahonkarraxTalanborgloTartalcalerTatphinrishonTattantardarTopkedorcomTopverholerUkurtanvoUladonddarUlkamkagliVarbanelnikVarkaglionVarnatvolidXbakgalrutXebaknabrylXelecortalXmuskarbonZelantrosphin";

		public string Generate(string word)
		{
			// The integer Range excludes its upper bound, so 2, 3 or 4 slices.
			int length = UnityEngine.Random.Range(2, 5);

			int rule = UnityEngine.Random.Range(0, 6);
			string value = "";
			for (; length > 0; length--)
			{
				// Only rule 1 out of 0–5 adds a hyphen, so about one word in six is hyphenated.
				// For example, length 3 gives "abc" + "def" + "-ghi".
				if (rule == 1 && length == 1)
					value += "-";

				int chunk = UnityEngine.Random.Range(0, 100);
				// The offset is a multiple of 3 from 0 to 297, so slices never overlap. For
				// example, 42 becomes offset 126.
				chunk *= 3;

				value += m_random.Substring(chunk, 3);
			}

			return value;
		}
	}
}
