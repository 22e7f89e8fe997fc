/*
 * A bare data holder with one public int field and one public string field, and no behaviour.
 */
namespace AllaVo {
    class empresa {
        public int numregisto;
        public string activo;
    }
}
