/*
 * Constructing TickerEngine creates a persistent GameObject whose TickerMono component calls
 * Ticker.Update every frame.
 */
using UnityEngine;


namespace Easily.Ticker 
{
	public class TickerEngine : Singleleton<TickerEngine>{
		public TickerEngine()
		{
			var gameObj = new GameObject("_TickerEngine");
			gameObj.AddComponent<TickerMono>();
		}

		public void Init()
		{
		}
	}

    public class TickerMono : MonoBehaviour
    {
        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        void Update()
        {
            Ticker.Update();
        }
    }
}
