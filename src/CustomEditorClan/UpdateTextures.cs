using UnityEngine;
using System.IO;
using Paloma;

namespace CustomEditorClan
{
    public class UpdateTextures : MonoBehaviour
    {
        public Material sharpMaterial;
        public Material smoothMaterial;

        public Material rock1Material;
        public Material rock2Material;

        public Renderer ground;

        bool isSmoothMix = false;

        void Start()
        {
            isSmoothMix = false;
            UpdateTex();
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.R))
            {
                UpdateTex();
            }


            if (Input.GetKeyDown(KeyCode.I))
            {
                // The flag flips before the material is assigned. sharedMaterial sets the material
                // asset itself on the renderer rather than a per-renderer copy.
                isSmoothMix = !isSmoothMix;

                if (isSmoothMix == true)
                {
                    ground.sharedMaterial = smoothMaterial;
                }
                else
                {
                    ground.sharedMaterial = sharpMaterial;
                }
            }
        }

        void UpdateTex()
        {
            // The folder is created when missing. Each file below is optional, and a missing file
            // leaves that texture slot as it was.
            if (!Directory.Exists(Application.dataPath + "/Textures/")) 
            {
                Directory.CreateDirectory(Application.dataPath + "/Textures/");
            }

            Texture2D r = null;
            byte[] fileData;

            string fileName = Application.dataPath + "/Textures/ground_alfa1024.png";
            if (File.Exists(fileName))
            {
                fileData = File.ReadAllBytes(fileName);
                // LoadImage replaces the 256 by 256 size with the image's own size. The texture
                // has no mipmaps and is marked linear. Compress(false) selects the lower-quality
                // compression.
                r = new Texture2D(256, 256, TextureFormat.ARGB32, false, true);
                r.LoadImage(fileData);
                r.Compress(false);

                // The mask goes to both blend materials so either one can be shown with it.
                smoothMaterial.SetTexture("Mask", r);
                sharpMaterial.SetTexture("Mask", r);
            }

            fileName = Application.dataPath + "/Textures/grass2.tga";
            if (File.Exists(fileName))
            {
                fileData = File.ReadAllBytes(fileName);

                TargaImage targa = new TargaImage(Application.dataPath + "/Textures/grass2.tga");
                // TGA files go through TargaImage instead of LoadImage. Compress(true) asks for
                // high-quality compression.
                Texture2D t = (Texture2D)targa.Image;
                t.Compress(true);

                // The four TGA layers fill the slots in this order: grass2 to ColorR, Sand2 to
                // ColorG, Sand1 to ColorB and grass1 to ColorA.
                smoothMaterial.SetTexture("ColorR", t);
                sharpMaterial.SetTexture("ColorR", t);
            }

            fileName = Application.dataPath + "/Textures/Sand2.tga";
            if (File.Exists(fileName))
            {
                fileData = File.ReadAllBytes(fileName);

                TargaImage targa = new TargaImage(Application.dataPath + "/Textures/Sand2.tga");
                Texture2D t = (Texture2D)targa.Image;
                t.Compress(true);

                smoothMaterial.SetTexture("ColorG", t);
                sharpMaterial.SetTexture("ColorG", t);
            }

            fileName = Application.dataPath + "/Textures/Sand1.tga";
            if (File.Exists(fileName))
            {
                fileData = File.ReadAllBytes(fileName);

                TargaImage targa = new TargaImage(Application.dataPath + "/Textures/Sand1.tga");
                Texture2D t = (Texture2D)targa.Image;
                t.Compress(true);

                smoothMaterial.SetTexture("ColorB", t);
                sharpMaterial.SetTexture("ColorB", t);
            }

            fileName = Application.dataPath + "/Textures/grass1.tga";
            if (File.Exists(fileName))
            {
                fileData = File.ReadAllBytes(fileName);

                TargaImage targa = new TargaImage(Application.dataPath + "/Textures/grass1.tga");
                Texture2D t = (Texture2D)targa.Image;
                t.Compress(true);

                smoothMaterial.SetTexture("ColorA", t);
                sharpMaterial.SetTexture("ColorA", t);
            }

            fileName = Application.dataPath + "/Textures/rock1_1024.png";
            if (File.Exists(fileName))
            {
                fileData = File.ReadAllBytes(fileName);
                r = new Texture2D(256, 256, TextureFormat.ARGB32, false, true);
                r.LoadImage(fileData);
                r.Compress(false);
                // Each rock texture replaces only the main texture of its own material.
                rock1Material.mainTexture = r;
            }

            fileName = Application.dataPath + "/Textures/Rock2_1024.png";
            if (File.Exists(fileName))
            {
                fileData = File.ReadAllBytes(fileName);
                r = new Texture2D(256, 256, TextureFormat.ARGB32, false, true);
                r.LoadImage(fileData);
                r.Compress(false);
                rock2Material.mainTexture = r;
            }

        }
    }
}
