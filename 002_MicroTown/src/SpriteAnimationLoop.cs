/*
 * Cycles an Image through a list of sprites, moving one frame forward for each elapsed period and
 * wrapping back to the first sprite after the last.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpriteAnimationLoop : MonoBehaviour
{
    public Image image;

    public List<Sprite> sprites;

    public float period;

    private int _index;

    private float _timer;

    public void Update()
    {
        _timer += Time.deltaTime;
        // Whole periods are used up one at a time, so a long frame can step several sprites; e.g.
        // period 0.1 and a 0.25 s frame step twice and carry 0.05 over.
        while (_timer >= period)
        {
            _timer -= period;
            _index++;

            if (_index == sprites.Count)
            {
                _index = 0;
            }

            image.sprite = sprites[_index];
        }
    }
}
