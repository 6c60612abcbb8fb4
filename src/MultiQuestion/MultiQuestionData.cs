/*
 * Asset listing questions, each tied to a conversation, with a per-question used flag kept in
 * UserData under id + "-Used". OnValidate rebuilds every id as ID-index, e.g. ID "q" gives
 * question 2 the key "q-2-Used". Reordering the questions therefore changes which saved flag each
 * one reads.
 */
using UnityEngine;
using Conversation;
using System.Collections.Generic;

namespace MultiQuestion
{
	[CreateAssetMenu(menuName = "MultiQuestion/New Question")]
	public class MultiQuestionData : ScriptableObject
	{
		public string ID;
		public List<Question> Questions;
		public bool WithCloseQuestions;



		private void OnValidate()
		{
			MakeID();
		}


		public void MakeID()
		{
			for (int i = 0; i < Questions.Count; i++)
			{
				Questions[i].id = ID + "-" + i;
			}
        }

		[System.Serializable]
		public class Question
		{
            public string id;
			public string QuestionTitleCode;
			public ConversationData Data;

			public bool Used
			{
				get
				{
					return UserData.GetBool(id + "-Used", false);
				}
				set
				{
					UserData.SetBool(id + "-Used", value);
				}
			}

		}


	}
}
