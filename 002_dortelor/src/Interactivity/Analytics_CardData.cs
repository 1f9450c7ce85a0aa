/*
 * Copies one player's name, document id, rank, evolution state, xp and skill out of
 * SportsData.PlayerData so they can be reported to analytics.
 */
using System;
using UnityEngine;

namespace Interactivity
{
	public class Analytics_CardData
	{
		public string Name;
		public string DocId;
		
	    public SportsData.ItemRank      Rank;				
	    public SportsData.EvolutionState EvoState;				
		public double xp;				        
		public double Skill;				        
		
		public Analytics_CardData(SportsData.PlayerData playerData)
		{
			// Joins the first and last names with a single space.
			Name = String.Format("{0} {1}", playerData.firstName, playerData.lastName);
			DocId = playerData._id;
			
		    Rank = playerData.rank;				
		    EvoState = playerData.evolutionState;				
			xp = playerData.xp;				        
			Skill = playerData.GetSkillValue();				        
		}
	}	
}
