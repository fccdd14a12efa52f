/*
 * Holds a named figure and its grid position for the scripted scene; only Up and Down move it.
 */
using Microsoft.Xna.Framework;

namespace king
{
    class OpeningUnit
    {
        private string m_name;

        private Vector3 m_position;

        public OpeningUnit(string name, Vector3 position)
        {
            this.m_name = name;
            this.m_position = position;
       }

       public string Name
       {
            get
            {
                return m_name;
            }
        }

        public Vector3 Position
        {
            get
            {
                return m_position;
            }
        }

        public void Up()
        {
            // Up lowers Y, which DrawUnit places higher on screen.
            m_position.Y -= 1;
        }

        public void Down()
        {
            m_position.Y += 1;
        }

    }

}
