/*
 * Pairs an event ID with the parameter passed to that event when fired.
 */
namespace IxmeRen.Events {
    public struct EventTrigger {
        public string ID;
        public string Param;

        public EventTrigger(string id, string param) {
            this.ID = id;
            this.Param = param;
        }
    }
}
