/*
 * Draws a toggleable overlay with frame rate, allocated memory, texture memory and the number of
 * loaded objects. Update averages the frame rate over one-second windows into _fps, which OnGUI
 * only reads. OnGUI lays everything out in a fixed 1140 by 768 space that is scaled to the screen.
 */
using System;
using UnityEngine;

public class GameDebugPanel : MonoBehaviour
{
    const float UPDATE_INTERVAL = 1.0f;
    private bool _panelShow = false;
    private float _timeleft; //DebugUpdate间隔  
    private float _accum; //帧率总数 
    private int _frame; //帧数  
    private float _fps; //帧率  

    void OnGUI()
    {
        // For example, a 2280 by 1536 screen gives a scale of 2 on both axes. The 100 by 60 button
        // at 1040,468 then covers 200 by 120 pixels at 2080,936, flush with the right edge.
        float scaleX = Convert.ToSingle(Screen.width)/1140.0f;
        float scaleY = Convert.ToSingle(Screen.height)/768.0f;
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(scaleX, scaleY,1));

        if (GUI.Button(new Rect(1040, 468, 100, 60), "Debug"))
        {
            _panelShow = !_panelShow;
        }
            
        if(_panelShow)
        {
            string text = string.Empty;
            // While the panel is shown, these figures are recomputed on every OnGUI call by
            // scanning all loaded textures and objects.
            uint allMem = Profiler.GetTotalAllocatedMemory();
            Texture[] textureArray = Resources.FindObjectsOfTypeAll(typeof(Texture)) as Texture[];
            int texMem = 0;
            for (int i = 0; i < textureArray.Length; i++)
            {
                texMem += Profiler.GetRuntimeMemorySize(textureArray[i]);
            }
            UnityEngine.Object[] gameObjsArray = Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Object));
            int gameObjs = gameObjsArray.Length;
            text += "当前帧率为：" + _fps.ToString("f2");
            text += "\n当前内存为：" + allMem;
            text += "\n贴图内存为：" + texMem;
            text += "\n游戏对象个数为：" + gameObjs;
            GUI.Box(new Rect(0, 0,1140,768), text);
        }
        //把面板缩放回原样側，以免影响其他UI  
        GUI.matrix = Matrix4x4.identity;
    }
        
    void Start()
    {
        _timeleft = UPDATE_INTERVAL;   
    }

    void Update()
    {
        _timeleft -= Time.deltaTime;
        // timeScale divided by deltaTime is this frame's scaled rate. Sixty frames of 1/60 s at
        // timeScale 1 sum to 3600, and 3600 / 60 gives 60.
        _accum += Time.timeScale / Time.deltaTime;
        ++_frame;

        if (_timeleft <= 0.0)
        {
            _timeleft = UPDATE_INTERVAL;
            _fps = _accum / _frame;
            _accum = 0;
            _frame = 0;
        }

    }
}
