/*
 * Wraps JSONNode.Parse behind a static JSON entry point for parsing text.
 */
namespace SimpleJSON {

    public static class JSON {

        public static JSONNode Parse(string aJSON) {
            return JSONNode.Parse(aJSON);
        }

    }

}
