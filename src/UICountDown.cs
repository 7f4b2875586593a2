	using System;
	using MadLevelManager;
	using UnityEngine;
	using UnityEngine.UI;
	
	/// <summary>
	/// On-screen countdown loaded from a prefab. It runs OnComplete once when the time is over and
	/// then destroys itself.
	/// </summary>
	public class UICountDown : Menu
	{
	    /// <summary>
	    /// Acesso global a classe.
	    /// </summary>
	   public static UICountDown Instance;
	   /// <summary>
	   /// Variável do tempo
	   /// </summary>
	   protected float timeCount;
	   /// <summary>
	   /// Tempo inicial
	   /// </summary>
	   protected float startTime;
	   /// <summary>
	   /// Spritetext para exibir o tempo.
	   /// </summary>
	   protected SpriteText timeText = new SpriteText();
	   /// <summary>
	   /// Ação que é chamada quando o timer zera.
	   /// </summary>
	   private System.Action OnComplete;	
	   ///<summary>
	   /// ScreenPlacement para setar a posição do menu obs: não é necessário adicionar o script na parent por que ele já esta na child
	   /// </summary>
	   protected EZScreenPlacement ezScreenPlacement;
	   protected bool readyToStart;

	   /// <summary>	    
	   /// Há alguns métodos create caso algum evento faça chamada sem ser obrigatório.
		/// </summary>
		public static void Create(float TimeCount, EZScreenPlacement.HORIZONTAL_ALIGN changeAlign = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_CENTER)
		{
			UICountDown.Create(true, TimeCount, null, changeAlign);
		}

		public static void Create(float TimeCount, System.Action OnComplete, EZScreenPlacement.HORIZONTAL_ALIGN changeAlign = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_CENTER, EZScreenPlacement.VERTICAL_ALIGN changeVertAlign = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_CENTER)
		{
			UICountDown.Create(true, TimeCount, OnComplete, changeAlign, changeVertAlign);
		}

		public static void Create(bool showImmediately, float TimeCount, EZScreenPlacement.HORIZONTAL_ALIGN changeAlign = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_CENTER)
		{
			UICountDown.Create(showImmediately, TimeCount, null, changeAlign);
		}

	    /// <summary>
	    /// Método principal onde é configurado cada item da contagem, é possível mudar as configurações por aqui.
	    /// </summary>
	    /// <example>UICountDown.Create(true, 1f);</example>
	    /// <param name="showImmediate">exibir instantaneamente a contagem na tela</param>
	    /// <param name="TimeCount">Tempo de contagem</param>
	    /// <param name="OnComplete">Ação disparada no fim da contagem</param>
	    /// <param name="changeAlign">Mudar a posição horizontal da contagem, por padrão é centralizado</param>
	    /// <param name="changeVertAlign">Mudar a posição vertical da contagem, por padrão é centralizado</param>
	   public static void Create(bool showImmediate, float TimeCount, System.Action OnComplete, EZScreenPlacement.HORIZONTAL_ALIGN changeAlign = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_CENTER, EZScreenPlacement.VERTICAL_ALIGN changeVertAlign = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_CENTER)
	   {
	       // Each call loads a new object and replaces Instance. An earlier countdown keeps
	       // running until it ends or is destroyed.
	       Instance = ((GameObject)Instantiate(Resources.Load("Assets/UI_ALL/ui_countdown", typeof(GameObject)))).GetComponent<UICountDown>();
	       Instance.transform.GetComponent<EZScreenPlacement>().relativeTo.horizontal = changeAlign;
	       Instance.transform.GetComponent<EZScreenPlacement>().relativeTo.vertical = changeVertAlign;
	       Instance.timeText = Instance.transform.GetComponent<SpriteText>();

	       if (changeAlign == EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_LEFT)
	           Instance.timeText.anchor = SpriteText.Anchor_Pos.Middle_Left;

	       if(changeVertAlign == EZScreenPlacement.VERTICAL_ALIGN.SCREEN_BOTTOM)
	       {
	           // A bottom alignment anchors the text at its lower edge (its middle when centred,
	           // else its left) and lifts it by 10 screen units.
	           Instance.timeText.anchor = changeAlign == EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_CENTER ? SpriteText.Anchor_Pos.Lower_Center : SpriteText.Anchor_Pos.Lower_Left;
	           Instance.gameObject.GetComponent<EZScreenPlacement>().screenPos.y += 10f;
	       }
	         
	       
	       Instance.timeCount = TimeCount;
	       // Timing is read from Time.time, so it stops while timeScale is 0.
	       Instance.startTime = Time.time;
	       Instance.readyToStart = true;
	       Instance.OnComplete = OnComplete;

	       if (showImmediate)
	           Instance.gameObject.SetActive(true);
	       else
	           Instance.gameObject.SetActive(false);
	   }

		public static void ChangeVisibility(bool showImmediate)
		{
			if (Instance != null)
			{
				Instance.Visibility = showImmediate;
			}
		}
	
	   /// <summary>
	   /// Evento que encerra o timer caso aperte-se na pausa, assim não tem perigo de travar o jogo.
	   /// </summary>
	   public static void CancelTimer()
	   {
	       // Both zero makes the end time 0, so the next Update treats the countdown as finished
	       // and runs OnComplete. With no countdown there is nothing to cancel.
	       if (Instance == null)
	           return;
	       Instance.startTime = 0f;
	       Instance.timeCount = 0f;
	   }
	

	   /// <summary>
	   /// Método para destruir, não há necessidade de ir no script de outro jogo e destruir as coisas do countdown, então há esse método para destruir ele.
	   /// </summary>
	   public static void DestroyTimer()
	   {
	       if (Instance != null)
	           Destroy(Instance.gameObject);
	   }

	    /// <summary>
	    /// Método público para saber o tempo restante da contagem.
	    /// </summary>
	    /// <returns>time</returns>
	    /// <example>UICountDown.Instance.GetTimeLeft();</example>
	    public float GetTimeLeft()
	    {
	        // Goes negative once the end time has passed and the object is still alive.
	        return (startTime + timeCount) -  Time.time;
	    }
	   /// <summary>
	   /// Método override do Update, desta forma é possível mudar coisas que é chamado dentro dele.
	   /// </summary>
	   public override void Update()
	   {
	       // A countdown is removed while a load is in progress. Update still runs to its end in
	       // this frame.
	       if (GameModeMachine.Loading)
	       {
	           Destroy(gameObject);
	       }

           if (readyToStart)
           {
               if (startTime + timeCount < Time.time)
               {
                   if (OnComplete != null)
                       OnComplete();

                   Destroy(gameObject);
               }
               else
                   timeText.Text = Convert.ToInt32((startTime + timeCount) - Time.time).ToString();
           }
	   }
	}
