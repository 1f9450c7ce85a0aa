/*
 * A document holding one arbitrary JSON object, saved and loaded as is.
 */
using UnityEngine;
using Newtonsoft.Json;
using dortelor.tech;
using Newtonsoft.Json.Linq;

namespace SportsData
{
	[JsonObject(MemberSerialization.OptIn)]
	public class TutorialState : Document
	{
		[JsonProperty]
		public JObject state;
	}
}
