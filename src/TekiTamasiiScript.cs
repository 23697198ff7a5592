/*
 * Deactivates itself one frame after Start, having found the TamasiiAtumaruTag target; each later
 * enable resets per-particle state and plays every particle system. DieEnshutuStart throws each
 * particle to a random local point with a 0.7 s OutBack move. When the move of particle 0 ends,
 * all particles switch to homing, and Update steers them to the target with rising speed. A
 * particle is hidden within 1 unit of the target or once its distance grows; when none is homing,
 * the object deactivates and DisableFlg blocks further work until the next enable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class TekiTamasiiScript : MonoBehaviour {

	/// <summary>
	/// Per particle: seconds spent homing, and whether it is homing now.
	/// </summary>
	struct ST_PA_PBACK
	{
		public float pa_ct;
		public bool pa_back_flg;
	}

	GameObject[] Particle_Objs;

	public ParticleSystem[] ParticleSys;

 	GameObject TamasiiEndObj;

	ST_PA_PBACK[] StPaBack;
	 /// <summary>
	 /// Last measured distance to the target; 99 at the start, so the first frame never reads as
	 /// moving away.
	 /// </summary>
	 float[] Kyori;

	private int PaCount;

	bool DisableFlg;

	void Awake()
	{
		PaCount = ParticleSys.Length;
		StPaBack = new ST_PA_PBACK[PaCount];
		Kyori = new float[PaCount];

		Particle_Objs = new GameObject[PaCount];

		for(int i_num = 0;i_num < PaCount;i_num ++)
		{
			StPaBack[i_num].pa_ct = 0;
			StPaBack[i_num].pa_back_flg = false;
			Kyori[i_num] = 99;

			Particle_Objs[i_num] = ParticleSys[i_num].gameObject;
		}
	}

	void Start()
	{
		TamasiiEndObj = GameObject.FindWithTag("TamasiiAtumaruTag");

		StartCoroutine(StartDisable());
	}

	IEnumerator StartDisable ()
    {
        yield return null;
        this.gameObject.SetActive(false);
    }

    void OnEnable()
    {
		DisableFlg = false;

        for(int i_num = 0;i_num < PaCount;i_num ++)
		{
			StPaBack[i_num].pa_ct = 0;
			StPaBack[i_num].pa_back_flg = false;
			Kyori[i_num] = 99;
			ParticleSys[i_num].Play();
		}
    }

	public void DieEnshutuStart()
	{
		if(DisableFlg)
		{
			return;
		}
		float x_val = 0.0f;
		for(int i_num = 0;i_num < PaCount;i_num ++)
		{
			Vector3 start_pos = gameObject.transform.localPosition;

			// A single particle gets a small offset of -0.2..0.2; with several, offsets of
			// 0.4..0.8 alternate sides, even indices to the left (index 0 might get -0.6 and index
			// 1 +0.5).
			if(PaCount== 1)
			{
				x_val = Random.Range(-0.2f,0.2f);
			}
			else
			{
				x_val = Random.Range(0.4f,0.8f);
				if(i_num % 2 == 0)
				{
					x_val = -x_val;
				}
			}
			
			start_pos.x += x_val;

			start_pos.z = 0.0f;
			
			// Y is replaced, not added, giving a local height of 0.4..1.2.
			x_val = Random.Range(0.4f,1.2f);
			start_pos.y = x_val;

			// Each particle restarts from the parent origin before its move.
			Particle_Objs[i_num].transform.localPosition = Vector3.zero;
			Particle_Objs[i_num].transform.localRotation = Quaternion.identity;
			Particle_Objs[i_num].SetActive(true);
			
		if(i_num == 0)
		{
			Particle_Objs[i_num].transform.DOLocalMove(start_pos,0.7f).SetEase(Ease.OutBack).OnComplete(
			() => {
				for(int m_num = 0;m_num < Particle_Objs.Length;m_num ++)
				{
					StPaBack[m_num].pa_back_flg = true;
				}
			});
		}
		else
		{
			Particle_Objs[i_num].transform.DOLocalMove(start_pos,0.7f).SetEase(Ease.OutBack);
		}
		}
	}

	void Update()
	{
		if(DisableFlg)
		{
			return;
		}
		Vector3 target_pos = TamasiiEndObj.transform.position;
	
		
		for(int i_num = 0; i_num < PaCount;i_num++)
		{
			if(StPaBack[i_num].pa_back_flg)
			{
				float dis = Vector3.Distance(target_pos,Particle_Objs[i_num].transform.position);
			
				// Arrival is within 1 unit, or a passed target, seen as the distance rising above
				// last frame's.
				if(dis <= 1.0f
					|| dis > Kyori[i_num])
				{

					StPaBack[i_num].pa_back_flg = false;
					Particle_Objs[i_num].SetActive(false);

					bool tao_flg = true;

					for(int m_num = 0; m_num < PaCount;m_num++)
					{
						if(StPaBack[m_num].pa_back_flg)
						{
							tao_flg = false;
							break;
						}
					}

					// No particle is still homing, so the whole effect ends.
					if(tao_flg)
					{
						gameObject.SetActive(false);
						DisableFlg = true;
					}
				}
				else
				{
					Kyori[i_num] = dis;
					Particle_Objs[i_num].transform.LookAt(target_pos);
					// Speed is 20 plus the seconds spent homing: after 0.5 s it moves 20.5
					// units/s.
					Particle_Objs[i_num].transform.position += Particle_Objs[i_num].transform.forward * Time.deltaTime * (20.0f + StPaBack[i_num].pa_ct * 1.0f);
					StPaBack[i_num].pa_ct += Time.deltaTime;
				}
			}
		}
	}
}
