/*
 * Shows world-space text that rises, fades out and then reports completion through a callback.
 * Init picks the numeric or plain text field and must run before Spawn. Spawn places the object,
 * sizes the font from camera distance and starts the animation coroutine. Destroying the object is
 * left to the caller, through Delete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Welvalin.UI
{
    public class FloatingText : MonoBehaviour
    {
        [SerializeField] private TextMeshPro _textField;
        [SerializeField] private TextMeshPro _numericField;
        [SerializeField] private float _duration;
        [SerializeField] private float _fadeTime;
        [SerializeField] private float _speed;
        [SerializeField] private Color32 _startColor;

        private string _text;
        private Vector3 _startPosition;
        private Action _onFinishCallback;
        private Transform _cameraTransform;
        private bool _isNumeric;
        
        private TextMeshPro _currentTextField;
        
        private Vector3 _lastPosition = Vector3.zero;
        private Quaternion _lastRotation = Quaternion.identity;

        public void Init(Vector3 startPosition, string text, Action onFinishCallback, bool isNumericText = false)
        {
            _cameraTransform = Camera.main.transform;
            
            _text = text;
            _startPosition = startPosition;
            _onFinishCallback = onFinishCallback;
            _isNumeric = isNumericText;

            // Only one of the two fields is visible; _currentTextField points at it for the rest
            // of the animation.
            _numericField.gameObject.SetActive(_isNumeric);
            _textField.gameObject.SetActive(!_isNumeric);
            
            if (_isNumeric)
            {
                _currentTextField = _numericField;
                _numericField.text = _text;
            }
            else
            {
                _currentTextField = _textField;
                _textField.text = _text;
            }
        }
        
        public void Spawn()
        {
            transform.position = _startPosition;
            _currentTextField.transform.localPosition = Vector3.zero;

            var dist = Vector3.Distance(_cameraTransform.position, transform.position);
            // Font size is distance divided by 4.1, kept within 16 to 40: at 100 units it is about
            // 24.4, at 41 units it is raised to 16, and at 200 units it is capped at 40.
            _currentTextField.fontSize = Mathf.Clamp(dist / 4.1f, 16, 40);
            
            StartCoroutine(SpawnFloatingText());
        }

        public void Delete()
        {
            Destroy(gameObject);
        }

        private IEnumerator SpawnFloatingText()
        {
            var currentDuration = _duration;
            var alpha = 255f;
            
            while (currentDuration > 0)
            {
                currentDuration -= Time.deltaTime;
                
                // Fading starts once the remaining time is within _fadeTime and removes 255 alpha
                // per _fadeTime seconds, so alpha reaches zero about when the duration runs out.
                if (currentDuration <= _fadeTime)
                {
                    alpha = Mathf.Clamp(alpha - (Time.deltaTime / _fadeTime * 255), 0, 255);
                }

                _currentTextField.color = new Color32(_startColor.r, _startColor.g, _startColor.b, (byte) alpha);
                // The upward step scales with the remaining time, so the text slows as it nears
                // the end.
                _currentTextField.transform.position += new Vector3(0, currentDuration * _speed * Time.deltaTime, 0);
                
                // The root copies the camera rotation only when Compare reports the camera has
                // moved or turned since the last stored pose.
                if (!_lastPosition.Compare(_cameraTransform.position, 1000) ||
                    !_lastRotation.Compare(_cameraTransform.rotation, 1000))
                {
                    _lastPosition = _cameraTransform.position;
                    _lastRotation = _cameraTransform.rotation;
                    transform.rotation = _lastRotation;
                }

                yield return new WaitForEndOfFrame();
            }

            // The callback fires once the loop ends; the object is not destroyed here.
            _onFinishCallback?.Invoke();
        }
    }
}
