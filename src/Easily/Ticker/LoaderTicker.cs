/*
 * Starts a ResourceManager load when constructed and finishes once either callback fires, whether
 * the load succeeded or failed.
 */
namespace Easily.Ticker
{
	/// <summary>
	/// 等待加载：构造时用ResourceManager开始加载url，加载完成或失败后结束
	/// </summary>
	public class LoaderTicker : Ticker
	{
		private bool _loaded;

		public LoaderTicker(string url)
		{
			ResourceManager.instance.Load(url, OnLoaded, OnLoaded);
		}

		private void OnLoaded(LoadOper oper)
		{
			_loaded = true;
		}

		public override bool Execute()
		{
			return _loaded;
		}
	}
}
