/*
 * Plays a frame-by-frame sprite animation from Resources. Awake loads the frames, and Update
 * advances one frame every TimePerFrame seconds. At the end of the frames it holds the last one
 * for TimeOnLastFrame, then jumps back to InitialLoopFrame. Index and NextFrame let other code
 * step through frames directly.
 */
using UnityEngine;

public class AnimatedSprite : MonoBehaviour
{

    public string Path;
    public bool PlayIt = true;

    public int NumberOfFrames, InitialLoopFrame, FramesPerSecond;

    public float TimePerFrame;

    public float TimeOnLastFrame;

    public bool OnPause;

    int _index;
    Sprite[] _sprites;

    float _timer, _lastTimer;

    #region Properties
    public int Index
    {
        get { return _index; }
        // Setting a value past the end wraps to InitialLoopFrame and shows that frame at once,
        // without the last-frame hold that Update applies.
        set
        {
            _index = value;

            if (_index >= NumberOfFrames)
            {
                _index = InitialLoopFrame;
            }

            GetComponent<SpriteRenderer>().sprite = _sprites[_index];
        }
    }
    #endregion


    #region Mono
    void Awake()
    {
        _index = 0;

        _sprites = new Sprite[NumberOfFrames];

        for (int i = 0; i < NumberOfFrames; i++)
        {
            // Frame numbers are 1-based and padded to two digits, so with Path "Spin" frame i = 0
            // loads "Spin01" and i = 11 loads "Spin12".
            string n = (i + 1).ToString();
            if (n.Length < 2)
                n = "0" + (i + 1).ToString();

            _sprites[i] = Resources.Load<Sprite>(Path + n);
        }

        _timer = 0;

        // A FramesPerSecond of 0 keeps the TimePerFrame set in the inspector; otherwise 10 fps
        // gives 0.1 s.
        if (FramesPerSecond != 0)
        {
            TimePerFrame = 1f / FramesPerSecond;
        }

        _lastTimer = TimeOnLastFrame;
    }

    void Update()
    {
        if (PlayIt)
        {
            // When time is frozen (deltaTime 0) and OnPause is set, a fixed 0.016 s step keeps the
            // animation running.
            float delta = (delta = Time.deltaTime) == 0 && OnPause ? 0.016f : delta;

            if ((_timer += delta) > TimePerFrame)
            {
                _index++;

                if (_index >= NumberOfFrames)
                {
                    // _lastTimer is the hold budget for the last frame. Each step spends the
                    // elapsed time from it, and once it goes negative the loop restarts and the
                    // budget resets.
                    if ((_lastTimer -= _timer) < 0)
                    {
                        _index = InitialLoopFrame;
                        _lastTimer = TimeOnLastFrame;
                    }
                    else
                    {
                        _index = _sprites.Length - 1; // must be only in the last frame until press stop the animation or reached the time freezed.
                    }
                }

                GetComponent<SpriteRenderer>().sprite = _sprites[_index];

                _timer = 0f;
            }
        }
    }
    #endregion
    
    public void NextFrame()
    {
        _index++;
        if (_index >= NumberOfFrames)
        {
            _index = InitialLoopFrame;
        }

        GetComponent<SpriteRenderer>().sprite = _sprites[_index];
    }
}
