/*
 * Holds per-column display flags for a browse grid column: whether the column sizes itself (on by
 * default) and whether it shows as a check box (off by default).
 */
using System;

namespace AllaVo
{
    class BrowseColsProps
    {
        private Boolean blnCheckBox = false;
        private Boolean blnAutoSize = true;

        public BrowseColsProps()
        {
        }


        public Boolean AutoSize
        {
            get
            {
                return this.blnAutoSize;
            }

            set
            {
                this.blnAutoSize = value;
            }
        }


        public Boolean CheckBox
        {
            get
            {
                return this.blnCheckBox;
            }

            set
            {
                this.blnCheckBox = value;
            }
        }
    }

}
