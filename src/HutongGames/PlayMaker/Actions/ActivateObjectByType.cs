using UnityEngine;
using System;

namespace HutongGames.PlayMaker.Actions
{
   [ActionCategory("Shuyan Custom Actions")]
   public class ActivateObjectByType : FsmStateAction
   {
	   public bool Activate = false;
	   public string TypeName;
	   public enum eScope : int { FIRST = 0, ALL }
	   public eScope Scope = eScope.FIRST;
	   public string SearchRoot;

	   public override void OnEnter()
	   {
		   // Get the root game object search
		   GameObject goSearch = GameObject.Find(SearchRoot);
		   // With no object of the SearchRoot name there is nothing to change: the state goes on.
		   if (goSearch == null)
		   {
			   Finish();
			   return;
		   }

		   // Get Type class
		   System.Type type = Type.GetType(TypeName);

		   // Get the component of the given type. INCLUDE INACTIVE OBJECTS
		   UnityEngine.Object[] foundScripts = goSearch.GetComponentsInChildren(type, true);

		   if(foundScripts.Length > 0)
		   {
			   switch (Scope)
			   {
			       case eScope.FIRST:
				     SetObjectActive(foundScripts[0], Activate);
				   break;
                   
                   case eScope.ALL:
				     foreach(UnityEngine.Object obj in foundScripts)
				     {
					   SetObjectActive(obj, Activate);
				     }
				   break;
			   }
		   }

		   Finish();
	   }
	   /// ************************************************************
	   /// SetObjectActive
	   /// 
	   /// Activate or de-activate an object
	   /// ************************************************************
	   public void SetObjectActive(UnityEngine.Object obj, bool  Activate )
	   {
		   // The cast assumes the type found is a MonoBehaviour. Other component types throw here.
		   MonoBehaviour script = (MonoBehaviour)obj;
		   if (script != null)
		   {
			   script.gameObject.SetActive(Activate);
		   }
	   }
   }
}
