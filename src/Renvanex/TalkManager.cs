/*
 * Shows story dialogue: a character portrait, a name label and text typed out one character at a
 * time. The portrait is either a Spine illustration taken from IllustSpineMnager or a texture,
 * depending on the character id and its entry in GameData. Callers first pass a language
 * dictionary to Setting, because SetTalk looks up each line's text through GetValue. Each SetTalk
 * call stops any line still being typed and starts ShowTalk. ShowTalk enables or hides the next
 * button once typing ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Spine.Unity;
using UnityEngine;

namespace Renvanex
{
    public class TalkManager : MonoBehaviour
    {
        /// <summary>
        /// Cached scene object; the Instance getter fills it the first time it is read.
        /// </summary>
        private static TalkManager instance;

        public static TalkManager Instance 
        {      
            get
            {
                // The Unity null check also treats a destroyed object as missing, so a fresh copy
                // is built after the old one is destroyed.
                if(!instance)
                {
                    // Instantiate on a component clones its whole GameObject and returns the
                    // clone's TalkManager. DontDestroyOnLoad then keeps that clone alive across
                    // scene loads.
                    instance = Instantiate(Resources.Load<GameObject>("UI/UI Root_Story").GetComponent<TalkManager>());
                    DontDestroyOnLoad(instance.gameObject);

                    if (!instance)
                    {
                        Debug.Log("TalkManager 찾을 수 없음");
                    }
                }

                return instance;
            }
        }

        public Transform bgTrnasform;

        /// <summary>
        /// The last Spine portrait fetched. The texture branch hides it only when one has already
        /// been fetched.
        /// </summary>
        private IllustSpine spineCharacter;
        public UITexture textureCharacter;
        public GameObject bottomTalkObject;
        public UIButton skipButton;
        public UILabel characterNameLabel;
        public UILabel talkLabel;
        public UIButton nextButton;
        public GameObject nextObject;
        public Transform frontTransform;
        public LanguageScriptObject.Key_Language languageDictionary;
        public GameObject background01;
        public GameObject background02;
        public GameObject warningObject;

        /// <summary>
        /// Handle of the running typing coroutine, kept so the next SetTalk can stop it.
        /// </summary>
        private IEnumerator talkRoutine;
        
        private void Start()
        {
            // A click disables the next button straight away, so it cannot be pressed again until
            // ShowTalk re-enables it after the next line.
            nextButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }

                nextButton.enabled = false;
            }));
            
            skipButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }
            }));
        }

        /// <summary>
        /// Picks the portrait and name for talkData.characterId, then types out the text found
        /// under talkData.talkId.
        /// </summary>
        public void SetTalk(TalkData talkData, bool isbuttonActive)
        {
            // The "???" id shows a literal "???" name but uses the deusExMachina portrait, placed
            // at the same fixed offset as that character.
            if (talkData.characterId.Equals("???"))
            {  
                characterNameLabel.text = "???";

                spineCharacter = IllustSpineMnager.Instance.GetIllustSpine(gameObject,"deusExMachina",4001);
                
                spineCharacter.gameObject.SetActive(true);
                textureCharacter.gameObject.SetActive(false);
                spineCharacter.transform.localPosition = new Vector2(0, -270);
                
            }
            else if (talkData.characterId.Equals("none"))
            {   
                // "none" only clears the name; whatever portrait was showing stays as it is.
                characterNameLabel.text = "";
            }
            else if (talkData.characterId.Equals("deusExMachina"))
            {
  
                characterNameLabel.text = NGUILocalization.GetValue(talkData.characterId);
                
                spineCharacter = IllustSpineMnager.Instance.GetIllustSpine(gameObject,"deusExMachina",4001);
                
                spineCharacter.gameObject.SetActive(true);
                textureCharacter.gameObject.SetActive(false);
                spineCharacter.transform.localPosition = new Vector2(0, -270);
                

            }
            else
            {
                // Any other id must be a key in GameData.characterDataDictionary, or the indexer
                // throws. The first illust entry decides between a Spine portrait and a texture.
                if (GameData.characterDataDictionary[talkData.characterId].illust[0] == (int)IllustType.SPINE)
                {
                    spineCharacter = IllustSpineMnager.Instance.GetIllustSpine(gameObject,talkData.characterId,4001);
                
                    spineCharacter.gameObject.SetActive(true);
                    textureCharacter.gameObject.SetActive(false);
                }
                else if (GameData.characterDataDictionary[talkData.characterId].illust[0] == (int)IllustType.TEXTURE)
                {
                    IllustSpineMnager.Instance.GetIllusttexture(textureCharacter,talkData.characterId);
                
                    if (spineCharacter != null)
                    {
                        spineCharacter.gameObject.SetActive(false);
                    }
                    textureCharacter.gameObject.SetActive(true);
                }
                
                characterNameLabel.text = NGUILocalization.GetValue(talkData.characterId);
            }

            // Stopping the old coroutine keeps two lines from writing into talkLabel at once.
            if (talkRoutine != null)
            {
                StopCoroutine(talkRoutine);
            }
            talkRoutine = ShowTalk(GetValue(talkData.talkId),isbuttonActive);
            StartCoroutine(talkRoutine);
        }
        
        /// <summary>
        /// Appends one character per step and rewrites the whole label each time. A 50-character
        /// line takes at least 0.5 s plus the 0.3 s pause before the next button appears.
        /// </summary>
        private IEnumerator ShowTalk(string talk, bool isbuttonActive)
        {
            var talks = talk.ToCharArray();

            var talkString = new StringBuilder();

            Instance.nextObject.gameObject.SetActive(false);
            
            for (int i = 0; i < talks.Length; i++)
            {
                talkString.Append(talks[i]);
                talkLabel.text = talkString.ToString();
                yield return new WaitForSeconds(0.01f);
            }
            
            yield return new WaitForSeconds(0.3f);

            // When isbuttonActive is false, both the button and its indicator stay off, so the
            // caller must move the dialogue on some other way.
            if (isbuttonActive)
            {
                nextButton.enabled = true;
                nextObject.gameObject.SetActive(true);
            }
            else
            {
                nextButton.enabled = false;
                nextObject.gameObject.SetActive(false);
            }
        }

        public void Setting(LanguageScriptObject.Key_Language languageScriptObject)
        {
            languageDictionary = languageScriptObject;
        }

        /// <summary>
        /// Returns an empty string when no dictionary is set or the key is missing. ShowTalk then
        /// types nothing and only waits 0.3 s.
        /// </summary>
        public string GetValue(string key)
        {
            if (languageDictionary != null && languageDictionary.ContainsKey(key))
            {
                return languageDictionary[key];
            }
            else
            {
                Debug.Log("StoryMode [" + key + "] key 가 존재 하지 않습니다.");
                return "";
            }
        }
    }
}
