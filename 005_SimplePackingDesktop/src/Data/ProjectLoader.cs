/*
 * Loads project.xml from the current project directory and writes each label's embedded base64
 * images to images/imgN.png, numbering from 1 across all labels. The images folder is emptied
 * first. An image that fails to decode or write is removed from its label, so every image item
 * left has its file name set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SimplePackingDesktop.Data {
	public class ProjectLoader {
		public static Common.Project LoadProject() {
			var projectDir = Utils.CurrentProjectDir;
			var imagesDir = Path.Combine(projectDir, "images");
			var projectFile = Path.Combine(projectDir, "project.xml");
			var project = new Common.Project();
			project.Load(projectFile);
			if (Directory.Exists(imagesDir))
				Directory.Delete(imagesDir, true);
			Directory.CreateDirectory(imagesDir);
			int imgCount = 0;
			foreach (var x in project.Labels) {
				// ToArray takes a snapshot so items can be removed from x.Items inside the loop.
				foreach (var y in x.Items.OfType<Common.Label.ImageLabelItem>().ToArray()) {
					var fn = Path.Combine(imagesDir, string.Format("img{0}.png", ++imgCount));
					try {
						using (var fs = File.Create(fn)) {
							var data = Convert.FromBase64String(y.ImageBase64);
							fs.Write(data, 0, data.Length);
						}
						y.ImageFileName = fn;
					} catch (Exception) {
						x.Items.Remove(y);
					}
				}
			}
			return project;
		}
	}
}
