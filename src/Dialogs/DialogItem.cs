/*
 * Describes one line of a dialog: an id, the character who speaks it and a text key. It is stored
 * in JSON under Id, Character and Text.
 */
namespace Welvalin.Dialogs
{
    public class DialogItem
    {
        private const string IdKey = "Id";
        private const string CharacterKey = "Character";
        private const string TextKey = "Text";

        public int Id;
        public DialogCharacterType CharacterType;
        public string Text;

        /// <summary>
        /// An item built from an id alone is spoken by the ball and has empty text.
        /// </summary>
        public DialogItem(int id)
        {
            Id = id;
            CharacterType = DialogCharacterType.Ball;
            Text = string.Empty;
        }

        public DialogItem(JSONObject @object)
        {
            FromJson(@object);
        }

        public JSONObject ToJson()
        {
            JSONObject data = new JSONObject();

            data.AddField(IdKey, Id);
            // The character is stored as its integer enum value and read back by casting.
            data.AddField(CharacterKey, (int)CharacterType);
            data.AddField(TextKey, Text);

            return data;
        }

        private void FromJson(JSONObject @object)
        {
            Id = (int)@object[IdKey].i;
            CharacterType = (DialogCharacterType)(int)@object[CharacterKey].i;
            Text = @object[TextKey].str;
        }
    }
}
