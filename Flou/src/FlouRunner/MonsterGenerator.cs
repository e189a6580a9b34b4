using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Common;


namespace FlouRunner
{
    class MonsterGenerator
    {
        //this list will be resetted
        private List<Enemy> queu;

        //this list defines the currently used monsters
        private List<Enemy> current;

        public Random rnd;

        //copy the monsters of queu here
        private List<Enemy> initList;


        public MonsterGenerator()
        {
            queu = new List<Enemy>();
            current = new List<Enemy>();
        }


        /// <summary>
        /// Lädt die Inhalte für alle Monster und fügt sie queu hinzu.
        /// </summary>
        /// <param name="Content"></param>
        public void LoadContent(ContentManager Content)
        {
            for (int c = 0; c < 2; c++)
            {
                Enemy e = new Box();
                e.LoadContent(Content);
                queu.Add(e);
            }
            for (int c = 0; c < 2; c++)
            {
                Enemy e = new GasPipe();
                e.LoadContent(Content);
                queu.Add(e);
            }
            for (int c = 0; c < 2; c++)
            {
                Enemy e = new OilBarrel();
                e.LoadContent(Content);
                queu.Add(e);
            }

            initList = queu.ToList();
        }


        /// <summary>
        /// Gibt das nächste einzusetzende Monster zurück. Immer wenn current leer ist, wird queu komplett in current kopiert.
        /// </summary>
        /// <returns></returns>
        public Enemy getNextEnemy()
        {
            if (current.Count == 0)
            {
                int count = queu.Count;
                for (int c = 0; c < count; c++)
                {
                    int r = rnd.Next() % queu.Count;
                    current.Add(queu[r]);
                    queu.RemoveAt(r);
                }
            }
            Enemy res = current[0];
            res.rnd = rnd;
            current.Remove(res);
            res.reset();
            return res;
        }
        
        /// <summary>
        /// wird von der RunnerGame.Reset()-Methode aufgerufen. queu wird compltt neu aus initList befüllt, current wird geleert.
        /// </summary>
        public void reset()
        {
            queu = initList.ToList();
            current.Clear();
        }


        /// <summary>
        /// Gibt ein gegnerisches Monster zurück. Es wird an das Ende in queu eingereiht.
        /// </summary>
        /// <param name="enemy"></param>
        public void returnEnemy(Enemy enemy)
        {
            enemy.returned();
            queu.Add(enemy);
        }

        /// <summary>
        /// Fills the current list with a defined enemy sequence used for the Tutorial Mode
        /// </summary>
        public void createTutorialLevel()
        {
            current.Add(queu[0]);
            current.Add(queu[2]);
            current.Add(queu[4]);
            queu.RemoveAll(current.Contains);
            
        }

    }
}
