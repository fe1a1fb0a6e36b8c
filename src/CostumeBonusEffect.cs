/*
 * Animates the glow of a TextMeshPro text by driving its material's glow offset, inner and outer
 * values. The effect runs as three chained coroutines: ShowGlow raises the values toward their
 * maxima over about 0.2 s, then starts Stay, which waits 0.6 s and then starts FadeGlow, which
 * eases the values toward zero over about 0.4 s. StartEffect stops the running chain before
 * starting a new one. A restart therefore eases from the current values held in the _cur fields
 * rather than from zero.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class CostumeBonusEffect : MonoBehaviour
{
        private float _offsetMax = 0.1f;
        private float _innerMax = 1f;
        private float _outterMax = 1f;
    
        private float _timeForShowing = 0.2f;
        private float _timeForPausing = 0.6f;
        private float _timeForFading = 0.4f;
        
        private float _curOffset;
        private float _curInner;
        private float _curOuter;
        private Material _textMaterial;
    
    
        private void Awake()
        {
           // Cached once; StartEffect does nothing if the component has no material here.
           _textMaterial = GetComponent<TextMeshProUGUI>().fontMaterial;
        }
        
        public void StartEffect()
        {
            // Stay and FadeGlow were started on this same behaviour, so this halts whichever stage
            // of an earlier run is still active.
            StopAllCoroutines();
            if(_textMaterial != null)
                StartCoroutine(ShowGlow());
        }

        //show glow
        IEnumerator ShowGlow()
        {
            float t = 0;
            // Ends once t passes 0.95, not at 1, so the values finish close to their targets
            // without an exact final step.
            while(t < (1-0.05f))
            {
               // t grows by the elapsed fraction of the duration, and each Lerp starts from the
               // previous frame's value, so the values approach their targets faster than
               // linearly. For example, at 60 fps t is about 0.083 on the first frame, and an
               // offset starting at 0 moves to about 0.0083.
               t +=  Time.deltaTime / _timeForShowing;
               _curOffset = Mathf.Lerp(_curOffset, _offsetMax, t);
               _textMaterial.SetFloat("_GlowOffset", _curOffset);
               _curInner = Mathf.Lerp(_curInner, _innerMax, t);
               _textMaterial.SetFloat("_GlowInner", _curInner);
               _curOuter = Mathf.Lerp(_curOuter, _outterMax, t);
               _textMaterial.SetFloat("_GlowOuter", _curOuter);
               yield return null;
            }
            
            StartCoroutine(Stay());
        }

        IEnumerator Stay()
        {
            // The hold between reaching full glow and starting the fade.
            yield return new WaitForSeconds(_timeForPausing);
            StartCoroutine(FadeGlow());
        }
        
        // Fade Glow
        IEnumerator FadeGlow()
        {
            // The fade uses the same compounding ease as ShowGlow, with targets of zero and the
            // fading duration.
            float t = 0;
            while(t < (1-0.05f))
            {
                t +=  Time.deltaTime / _timeForFading;
                _curOffset = Mathf.Lerp(_curOffset, 0, t);
                _textMaterial.SetFloat("_GlowOffset", _curOffset);
                
                _curInner = Mathf.Lerp(_curInner, 0, t);
                _textMaterial.SetFloat("_GlowInner", _curInner);
                
                _curOuter = Mathf.Lerp(_curOuter, 0, t);
                _textMaterial.SetFloat("_GlowOuter", _curOuter);
                yield return null;
            }
        }
}
