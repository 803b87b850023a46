/*
 * Test harness for SpriteAnimPlayer. Start locates fixed objects under "UI Root/Camera/Panel",
 * wires three buttons through UIEventListener and starts the animation "UI_Anger_Btn_01". The play
 * button toggles pause and resume and relabels itself. Replay restarts the animation and resets
 * that toggle. The test button alternates between removing the animation and playing it again. A
 * missing scene path makes Start throw, because Find then returns null.
 */
using UnityEngine;

public class SprAnimTesting : MonoBehaviour
{
    UIPanel _parentPanel;
    UIButton _playBtn;
    UILabel _playBtnLabel;
    bool _sprPausing = false;
    UIButton _replayBtn;
    UIButton _testBtn;
    bool _bDestroyed = false;
    SpriteAnimPlayer _sprAnimPlayer;

    // Use this for initialization
    void Start()
    {
        _parentPanel = GameObject.Find("UI Root/Camera/Panel").GetComponent<UIPanel>();
        _playBtn = GameObject.Find("UI Root/Camera/Panel/PlayBtn").GetComponent<UIButton>();
        _playBtnLabel = GameObject.Find("UI Root/Camera/Panel/PlayBtn/Label").GetComponent<UILabel>();
        _replayBtn = GameObject.Find("UI Root/Camera/Panel/ReplayBtn").GetComponent<UIButton>();
        _testBtn = GameObject.Find("UI Root/Camera/Panel/TestBtn").GetComponent<UIButton>();
        _sprAnimPlayer = GameObject.Find("UI Root/Camera/Panel/SprAnimLayer").GetComponent<SpriteAnimPlayer>();

        UIEventListener.Get(_playBtn.gameObject).onClick = OnPlayOrPause;
        _playBtnLabel.text = "Pause";

        UIEventListener.Get(_replayBtn.gameObject).onClick = OnReplay;

        UIEventListener.Get(_testBtn.gameObject).onClick = OnTest;

        _sprAnimPlayer.Play("UI_Anger_Btn_01");
    }

    void OnPlayOrPause(GameObject go)
    {
        // _sprPausing tracks the player's state, because the label shows the action of the next
        // click rather than the current state.
        if (!_sprPausing)
        {
            _sprAnimPlayer.Pause();
            _playBtnLabel.text = "Resume";
        }
        else
        {
            _sprAnimPlayer.Resume();
            _playBtnLabel.text = "Pause";
        }
        _sprPausing = !_sprPausing;
    }

    void OnReplay(GameObject go)
    {
        _sprAnimPlayer.Replay();
        _playBtnLabel.text = "Pause";
        // Forces the not-paused state so that the next click on the play button pauses.
        _sprPausing = false;
    }

    void OnTest(GameObject go)
    {
        // _bDestroyed starts false, so the first click removes the animation and the second plays
        // it again.
        if (_bDestroyed) 
        {
            _sprAnimPlayer.Play("UI_Anger_Btn_01");
        }
        else
        {
            _sprAnimPlayer.Remove();
        }
        _bDestroyed = !_bDestroyed;
    }
}
