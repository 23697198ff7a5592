/*
 * Plays a story with a typewriter effect. Each page, picked by ViewClearNo and SetumeiNo, is
 * revealed one step per 0.05 s, and a tap either finishes the page or advances to the next. After
 * the last page of a story number, any tutorial images listed for it are shown one per tap. Then
 * ViewClearNo moves on until it reaches EndClearNo, at which point the owning battle or result
 * manager receives StoryEnd and this object is destroyed. Start loads the first page from
 * ViewClearNo, so SetStoryData needs to run before it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using System.Text;

public class StageStartStoryScript : MonoBehaviour {
	public TextMeshProUGUI TextMesh;
	public GameObject TouchLabelObj;

	/// <summary>
	/// True once the page is fully shown; a tap then advances instead of finishing the typing.
	/// </summary>
	private bool TouchOnFlg;

	/// <summary>
	/// Set when the last story ends; all later taps are ignored.
	/// </summary>
	private bool EndFlg;

	/// <summary>
	/// Page index within the current story; 99 marks a skip and ends the story on the next advance.
	/// </summary>
	private int SetumeiNo;

	private int ViewClearNo;
	/// <summary>
	/// Exclusive end: stories run from ViewClearNo up to EndClearNo - 1.
	/// </summary>
	private int EndClearNo;

	private GameObject OyaManagerObj;
	private bool BattleSceneFlg;

	private GTextDataScript GTextDataSc;

	private bool TypeEffectFlg;
	private int ImageNo;
	/// <summary>
	/// FinishMojiNum is the page length, TypeMojiCt the number of characters revealed, and
	/// TypeMojiTimeCt the time until the next step.
	/// </summary>
	private int FinishMojiNum;
	private int TypeMojiCt;
	private float TypeMojiTimeCt;

	StringBuilder SB_b;
	StringBuilder SB_c;
	StringBuilder SB_d;

	public GameObject SkipObj;

	[SerializeField]private Image BackImage;
	public GameObject BackImageObj;
	[SerializeField]private GameObject OyaObj;
	[SerializeField]private GameObject PreStoryImageObj;

	private GameObject ViewTutoImageObj;
	/// <summary>
	/// Row of GTextDataSc.TutoStoryNo for the current story, or -1 when it has no images.
	/// </summary>
	private int ImageViewNo;

	int[] BossBGMNo;

	void Awake()
	{
		GTextDataSc = SingletonMonoBehaviour<GTextDataScript>.Instance;
		BattleSceneFlg = false;
		BossBGMNo = new int[]{29, 30, 45, 55, 56, 59};
	}

	// Use this for initialization
	void Start () {
		SB_b = new StringBuilder();
		SB_c = new StringBuilder();
		SB_d = new StringBuilder();

		SetumeiNo = 0;
		ImageNo = 0;

		EndFlg = false;
		TouchOnFlg = false;
		TypeEffectFlg = false;
		SetTutorialData();
	}
	
	// Update is called once per frame
	void Update () {
		if(TypeEffectFlg)
		{
			// Unscaled time keeps the typing going while the game is paused.
			TypeMojiTimeCt -= Time.unscaledDeltaTime;
			if(TypeMojiTimeCt <= 0)
			{
				string m_z = GTextDataSc.GetStory_Text(ViewClearNo,SetumeiNo);
				// A '<' opens a rich-text tag, and the whole tag is revealed in one step so it is
				// never split: for "<b>Hi" at 0, the loop stops at index 2 and the increment below
				// gives 3, showing "<b>".
				if(m_z[TypeMojiCt] == '<')
				{
					for(int i_num = TypeMojiCt + 1;i_num <  FinishMojiNum;i_num++)
					{
						TypeMojiCt++;
						if(m_z[i_num] == '>')
						{
							break;
						}
					}
				}
				TypeMojiCt++;
				SB_b.Length = 0;
				SB_b.Append(m_z.Substring(0,TypeMojiCt));

				SB_c.Length = 0;
				SB_c.Append(m_z.Substring(TypeMojiCt));
				
				// Nothing is left to reveal, so the whole page is shown opaque and typing ends.
				if(SB_c.ToString() == string.Empty)
				{
					TextMesh.text = "<alpha=#FF>" + SB_b;
					TypeEffectEnd();
				}
				else
				{
					// The hidden rest is still drawn, at alpha 00, so the layout does not shift;
					// the zero alpha is re-applied after each '>' so text after a tag stays
					// hidden.
					SB_d.Length = 0;
					for(int i_num = 0;i_num < SB_c.Length;i_num++)
					{
						SB_d.Append(SB_c[i_num]);
						if(SB_c[i_num] == '>')
						{
							SB_d.Append("<alpha=#00>");
						}
					}
					TextMesh.text = "<alpha=#FF>" + SB_b + "<alpha=#00>" + SB_d;
					// Adding instead of resetting carries the frame's overshoot into the next
					// wait.
					TypeMojiTimeCt += 0.05f;
				}
			}
		}
	}

	void SetImageViewNo(int sno)
	{
		// The last matching index wins; -1 when sno is not listed.
		ImageViewNo = -1;
		for(int i_num = 0;i_num< GTextDataSc.TutoStoryStageNo.Length;i_num++)
		{
			if(GTextDataSc.TutoStoryStageNo[i_num] == sno)
			{
				ImageViewNo = i_num;
			}
		}
	}

	//ストーリーの読み込み開始
	public bool SetStoryData(int sno,int eno,GameObject oya_obj,bool bflg = true)
	{
	BattleSceneFlg = bflg;
		int start_no = sno;
		// A story is shown only if sno is beyond StageClearNo or the tutorial state is 0, 1 or 2;
		// otherwise nothing changes and false is returned.
		if(start_no > SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.GameData.StageClearNo
			|| SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.GameData.TutorialSt == 0
			|| SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.GameData.TutorialSt == 1
			|| SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.GameData.TutorialSt == 2)
		{

			Debug.Log("Help按钮" + SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.GameData.TutorialSt+", bflg = " + bflg);
			OyaManagerObj = oya_obj;

			if(SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.GameData.TutorialSt == 1 && bflg)
			{
				// In battle during tutorial state 1, the range is forced to story 2 only (end 3 is
				// exclusive); in state 2, to story 4 only.
				start_no = 2;
				eno = 3;
			}
			else
			if(SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.GameData.TutorialSt == 2 && bflg)
			{
				start_no = 4;
				eno = 5;
			}
			else
			if(!bflg)
			{
				if(SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.GameData.TutorialSt < 0
					|| SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.GameData.TutorialSt == 2)
				{
					// Outside battle with tutorial state negative or 2, numbers shift past the
					// inserted tutorial stories: start 2 becomes 3 and start 3 or more gains 2;
					// end 3 becomes 4 and end 4 or more gains 2, so sno 3, eno 4 becomes 5, 6.
					if(start_no >= 3)
					{
						start_no += 2;
					}
					else
					if(start_no >= 2)
					{
						start_no++;
					}
					if(eno >= 4)
					{
						eno += 2;
					}
					else
					if(eno >= 3)
					{
						eno++;
					}
				}
			}

			SetImageViewNo(start_no);

			Debug.Log("st_no = " + start_no + ", eno = " + eno);

			ViewClearNo = start_no;
			EndClearNo = eno;
			SkipObj.SetActive(true);
			StartStoryBGM();

			return true;
		}
		else
		{
			Debug.Log("Help按钮");
			return false;
		}
	}
	//ストーリーの始まりにストーリーBGMを開始する
	void StartStoryBGM()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(EN_BGM_KIND.BGM_STORY);
	}

	void SetTutorialData()
	{
		TextMesh.text = string.Empty;
		TouchLabelObj.SetActive(false);
		TypeEffectFlg = true;
		TypeMojiCt = 0;
		// The first character appears after 0.05 s.
		TypeMojiTimeCt = 0.05f;
		string m_z = GTextDataSc.GetStory_Text(ViewClearNo,SetumeiNo);
		FinishMojiNum = m_z.Length;
	}

	public void OnTap()
	{
		if(EndFlg)
		{
			return;
		}
		TachFunc();
	}

	/// <summary>
	/// Three states: page complete, where a tap advances; typing, where a tap completes the page at
	/// once; neither, where nothing happens.
	/// </summary>
	void TachFunc()
	{
		if(TouchOnFlg)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK,false);

			bool next_flg = false;
			if(SetumeiNo < 99)
			{
				// Another page exists when the text for SetumeiNo + 1 is not empty; at 99 (skip)
				// the story always ends.
				if(string.IsNullOrEmpty(GTextDataSc.GetStory_Text(ViewClearNo,SetumeiNo + 1)))
				{
					next_flg = true;
				}
			}
			else
			{
				next_flg = true;
			}

			if(next_flg)
			{
				TouchOnFlg = false;
				TextMesh.enabled = false;

				bool image_view_flg = false;

				SkipObj.SetActive(false);

				// Before moving on, the story's tutorial images are shown one per tap, read from
				// row ImageViewNo column ImageNo until a -1 entry; each new image replaces the
				// previous one.
				if(ImageViewNo >= 0
					&& GTextDataSc.TutoStoryNo[ImageViewNo,ImageNo] != -1)
				{
					if(ViewTutoImageObj != null)
					{
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK,false);
						GameObject.Destroy(ViewTutoImageObj);
					}

					ViewTutoImageObj = Instantiate(PreStoryImageObj,OyaObj.transform);
					ViewTutoImageObj.GetComponent<StoryTutoImageScript>().SetTutoImage(GTextDataSc.TutoStoryNo[ImageViewNo,ImageNo]);
					TouchOnFlg = true;
					TouchLabelObj.SetActive(true);
					ImageNo++;
					image_view_flg = true;
				}

				// No image remains, so the next story number starts or the sequence ends.
				if(!image_view_flg)
				{
					ViewClearNo++;
					if(ViewClearNo >= EndClearNo)
					{
						EndFlg = true;
						if(BattleSceneFlg)
						{
							// The owner is told through BattleManagerScript or
							// ResultManagerScript, depending on the flag given to SetStoryData.
							OyaManagerObj.GetComponent<BattleManagerScript>().StoryEnd();
						}
						else
						{
							OyaManagerObj.GetComponent<ResultManagerScript>().StoryEnd();
						}
						GameObject.Destroy(this.gameObject,0.05f);

					}
					else
					{
						if(ViewTutoImageObj != null)
						{
							GameObject.Destroy(ViewTutoImageObj);
						}
						SkipObj.SetActive(true);

						TextMesh.enabled = true;
						// Page, image and touch state are reset for the new story.
						ImageNo = 0;
						TouchOnFlg = false;
						SetumeiNo = 0;

						Debug.Log("Help按钮" + ViewClearNo);

						SetImageViewNo(ViewClearNo);

						SetTutorialData();
					}
				}
			}
			else
			{
				TouchOnFlg = false;

				SetumeiNo++;
				SetTutorialData();
			}
		}
		else
		if(TypeEffectFlg)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK,false);
			TouchOnFlg = true;
			TextMesh.text = GTextDataSc.GetStory_Text(ViewClearNo,SetumeiNo);
			TypeEffectFlg = false;
			TouchLabelObj.SetActive(true);
		}
	}

	/// <summary>
	/// Runs when typing reaches the page end; after the sequence has ended it does nothing.
	/// </summary>
	public void TypeEffectEnd()
	{
		if(EndFlg)
		{
			return;
		}
		TouchOnFlg = true;
		TouchLabelObj.SetActive(true);
		TypeEffectFlg = false;
	}

	public void SkipButtonOn()
	{
		if(TypeEffectFlg)
		{
			TouchOnFlg = true;
			TextMesh.text = GTextDataSc.GetStory_Text(ViewClearNo,SetumeiNo);
			TypeEffectFlg = false;
			TouchLabelObj.SetActive(true);
		}
		// Finishes any typing first, so TachFunc sees a completed page, then forces the
		// end-of-story path.
		SetumeiNo = 99;
		SkipObj.SetActive(false);
		TachFunc();
	}
}
